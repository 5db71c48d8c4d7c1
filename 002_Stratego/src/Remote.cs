/*
 * Network opponent whose makeTurn does nothing; its constructor only hands the form to Player.
 */
using System.Windows.Forms;

namespace Stratego
{
	/// <summary>
	/// Zusammenfassung für Remote.
	/// </summary>
	public class Remote : Player
	{
		public Remote(Stratego GUI) : base(GUI)
		{
			
		}

		public override void makeTurn(int oldFeld, int neuFeld, int type)
		{
	
		}
	}
}
