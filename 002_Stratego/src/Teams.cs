using System.Windows.Forms;
using Stratego;
namespace Stratego
{
	/// <summary>
	/// Summary description for Teams.
	/// </summary>
	public class Teams
	{
		public Stratego myGUI;
		public string team;
		private Figur[] Figuren;
		public int Figurenanzahl;


		/// <summary>
		/// The counts add up to 40, which must match Figurenanzahl or the array in initTeam
		/// overflows or keeps null slots.
		/// </summary>
		public int[] SpielfigurenAnzahl = {1,1,8,5,4,4,4,3,2,1,1,6};
		//this is how many figures you have of which type :
		//			  0 1 2 3 4 5 6 7 8 9 10 11
		
		public  Teams(Stratego GUI, string myteam)
		{
			myGUI = GUI;
			team = myteam;
			Figurenanzahl = 40;


			Figuren = new Figur[Figurenanzahl];
			
			//initialisiert die einzelnen Figuren	
			initTeam();
		}
		//initialisiert das eigene Team
		private void initTeam()
		{
			 int xposition = 620;
			 int yposition = 135;
			int Zahl = 0;
		
			
			// Namen and moving are indexed by rank, so both need one entry per rank, in the same
			// order as SpielfigurenAnzahl.
			string[] Namen = { "Fahne",  "Spion", "Aufklärer", "Mineur",	"Unteroffizier", "Leutnant", "Hauptmann",	
								 "Major", "Ober",  "General",   "Feldmarschall",  "Bombe"};
			bool[] moving = {false, true, true, true, true, true, true , true, true, true, true, false};
  
		for (int i = 0; i < 12 ; i++) 
		{
			for (int n = 0 ; n<SpielfigurenAnzahl[i] ; n++)
			{
				// All figures of one rank share a single starting point, so they lie stacked on
				// each other.
				Figuren[Zahl] = new Figur( myGUI, i ,moving[i] ,Namen[i], team ,xposition, yposition);
				Zahl ++;
			}

			// Each rank takes its own 85 pixel row; after rank 5 a second column starts 71 pixels
			// to the right at the top again.
			yposition = yposition + 85;
			if (i == 5)
				{
					xposition = xposition + 71 ;
					yposition = 135;
				}
			// Both counter arrays must hold at least twelve entries, one per rank.
			myGUI.CounterArray[i] = SpielfigurenAnzahl[i];
			myGUI.CounterArrayRestore[i] = SpielfigurenAnzahl[i];
			}
		}
		public	PictureBox getFigur(int i)
		{
			return Figuren[i].getFigur();
		}
		public Figur getThis(int i){
			return Figuren[i].getThis();
		
		}
		public void Reset()
		{
			for(int i =0 ; i < Figuren.GetLength(0); i++)
			{
				// shows the figure again, so a blue one is hidden after this
				getThis(i).Reset();
				// the actual meaning of this command is to tell if the figure on position i is a blue one
				if(getThis(i).sameTeamString("blue"))
				{
				//when resetting the game we have to hide every blue figure agein as well as refresh the hiding image every 
				//figure has to show what team it is
				getFigur(i).Hide();
				getThis(i).LoadHidingImage();
				}
			}
		}

	}
}
