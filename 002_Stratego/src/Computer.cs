using System;
using System.Collections;

namespace Stratego
{
	/// <summary>
	/// The computer opponent ("Mittel"), playing blue. It attacks a red piece whose type it knows
	/// and beats, else it makes a random legal move.
	/// </summary>
	public class Computer : Player
	{
		/// <summary>
		/// Types of red pieces that makeTurn revealed, by the square the piece stands on.
		/// </summary>
		private Hashtable bekannteTypen;
		private Random rnd;

		public Computer(Stratego GUI) : base(GUI)
		{
			bekannteTypen = new Hashtable();
			rnd = new Random();
		}

		/// <summary>
		/// Red moved from oldFeld to neuFeld; type is the red piece's type after a fight, 0
		/// otherwise. Blue answers with one move and hands the turn back.
		/// </summary>
		public override void makeTurn(int oldFeld, int neuFeld, int type)
		{
			// Blue moves only while a game is being played; else red keeps the turn
			if (myGUI.gameover || myGUI.getGameMode() != "play")
			{
				myGUI.myPlayer.makeTurn(oldFeld, neuFeld, 0);
				return;
			}

			Spielfelder felder = myGUI.meineSpielfelder;

			// Follow the known red piece as it moves, and learn what the fight revealed
			if (bekannteTypen.ContainsKey(oldFeld))
			{
				object bekannt = bekannteTypen[oldFeld];
				bekannteTypen.Remove(oldFeld);
				bekannteTypen[neuFeld] = bekannt;
			}
			if (type != 0)
				bekannteTypen[neuFeld] = type;
			// Forget the squares where that red piece no longer stands
			foreach (int feld in new ArrayList(bekannteTypen.Keys))
			{
				if (!felder.Besetzt(feld) || !felder.getFigur(feld).sameTeamString("red"))
					bekannteTypen.Remove(feld);
			}

			ArrayList zuege = new ArrayList();
			ArrayList angriffe = new ArrayList();
			int[] richtungen = {-1, 1, -10, 10};
			for (int feld = 0; feld < felder.getSpielfelderanzahl(); feld++)
			{
				if (!felder.Besetzt(feld))
					continue;
				Figur figur = felder.getFigur(feld);
				if (!figur.sameTeamString("blue") || !figur.movable)
					continue;
				foreach (int richtung in richtungen)
				{
					int ziel = feld;
					while (true)
					{
						ziel = Nachbar(ziel, richtung);
						if (ziel < 0 || !felder.Allowed(ziel))
							break;
						if (felder.Besetzt(ziel))
						{
							if (felder.getFigur(ziel).sameTeamString("red"))
							{
								zuege.Add(new int[] {feld, ziel});
								if (bekannteTypen.ContainsKey(ziel) && Schlaegt(figur.gettype(), (int)bekannteTypen[ziel]))
									angriffe.Add(new int[] {feld, ziel});
							}
							break;
						}
						zuege.Add(new int[] {feld, ziel});
						// Only a scout goes on along the line of empty squares
						if (figur.gettype() != 2)
							break;
					}
				}
			}

			if (zuege.Count == 0)
			{
				// No blue piece can move
				myGUI.GameWon();
				return;
			}

			int[] zug = (int[])(angriffe.Count > 0 ? angriffe[rnd.Next(angriffe.Count)] : zuege[rnd.Next(zuege.Count)]);
			Figur zugFigur = felder.getFigur(zug[0]);
			zugFigur.PlaceThere = felder.Besetzt(zug[1]) ? 100 + zug[1] : zug[1];
			zugFigur.playModePlaceBlue();
			myGUI.myPlayer.makeTurn(zug[0], zug[1], 0);
		}

		/// <summary>
		/// The square next to feld in the given direction (-1, 1, -10, 10), or -1 past the board's edge.
		/// </summary>
		private static int Nachbar(int feld, int richtung)
		{
			if ((richtung == -1 && feld % 10 == 0) || (richtung == 1 && feld % 10 == 9))
				return -1;
			int ziel = feld + richtung;
			if (ziel < 0 || ziel > 99)
				return -1;
			return ziel;
		}

		/// <summary>
		/// True if an attacker of this type beats the defender, by the rules of Figur's fight.
		/// </summary>
		private static bool Schlaegt(int angreifer, int verteidiger)
		{
			if (angreifer == 3 && verteidiger == 11)
				return true;
			if (angreifer == 1 && verteidiger == 10)
				return true;
			if (verteidiger == 0)
				return true;
			return angreifer > verteidiger;
		}
	}
}
