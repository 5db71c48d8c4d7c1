/*
 * Local player with a flag for whose turn it is. makeTurn takes the turn back and, unless the game
 * is over, ends the game as lost when no movable red piece stands on any field. setNichtDran
 * clears the flag and hands the move to the opponent.
 */
using System.Windows.Forms;

namespace Stratego
{
	/// <summary>
	/// Zusammenfassung für Lokal.
	/// </summary>
	public class Lokal : Player
	{
		private bool dran;

		public Lokal(Stratego GUI) : base(GUI)
			{
				dran = true;
			}
		
		public bool getDran()
		{
			return dran;
		}

		public override void makeTurn(int oldFeld, int neuFeld, int type)
		{
			dran = true;
			if (!myGUI.gameover)
			{
				bool vorhanden = false;
				for(int i=0; i<myGUI.meineSpielfelder.getSpielfelderanzahl(); i++)
				{
					if (myGUI.meineSpielfelder.Besetzt(i)==true)
						if(myGUI.meineSpielfelder.getFigur(i).sameTeamString("red"))
							if(myGUI.meineSpielfelder.getFigur(i).movable==true)
								vorhanden=true;				
				}
				if (vorhanden == false)
				{
					myGUI.GameLost();
				}
			}
		}
		
		
		public void setNichtDran(int oldFeld, int neuFeld, int type)
		{
			dran=false;
			myGUI.enemie.makeTurn(oldFeld, neuFeld, type);
		}
	}
}
