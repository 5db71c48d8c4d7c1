/*
 * Drives the Stratego form through its private menu, button and mouse handlers by reflection to
 * test setting up, the shelf counts, the hidden blue team, the computer's moves and the outcome of
 * fights. Red piece i goes to square 60 + i, so in rank order index 0 is the flag, 1 the spy, 2 to
 * 9 scouts, 10 to 14 miners, 15 to 18 fours, 19 to 22 fives and 23 to 26 sixes. Blue uses the same
 * indexes, and squares are numbered row * 10 + column.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Stratego;
using Xunit;
using Game = Stratego.Stratego;

namespace LORVITRA.Tests
{
	public class StrategoTests
	{
		/// <summary>
		/// Rows 4 and 5, columns 2, 3, 6 and 7.
		/// </summary>
		static readonly int[] Lakes = { 42, 43, 46, 47, 52, 53, 56, 57 };

		static void Call(object target, string handler, EventArgs args)
		{
			// Invokes a private handler with a null sender, as a click on the control would call
			// it.
			target.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, new object[] { null, args });
		}

		/// Spiel › Neu... › gegen Computer › Mittel, in the folder that holds stratego.ini, pictures/ and sounds/
		static Game NewGame()
		{
			Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
			Game form = new Game();
			// The menu handler sets up the red team on the shelf and a Computer opponent.
			Call(form, "MMMittel_Click", EventArgs.Empty);
			return form;
		}

		/// The red pieces on squares 60 to 99 in rank order, then "Spiel beginnen"
		static Game StartedGame()
		{
			Game form = NewGame();
			for (int i = 0; i < 40; i++)
			{
				Figur figur = form.red.getThis(i);
				// Red fills rows 6 to 9 as in the overview's index order, leaving rows 0 to 3 for
				// blue.
				figur.setLocation(form.meineSpielfelder.placeFigur(figur, 60 + i));
			}
			Call(form, "buttonbegin_Click", EventArgs.Empty);
			return form;
		}

		static void Mouse(Figur figur, string handler)
		{
			// A single left click at 0, 0.
			Call(figur, handler, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
		}

		static bool BeginEnabled(Game form)
		{
			// buttonbegin is private, so it is read by reflection.
			return ((Button)typeof(Game).GetField("buttonbegin", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form)).Enabled;
		}

		static int SquareOf(Game form, Figur figur)
		{
			for (int i = 0; i < 100; i++)
				if (form.meineSpielfelder.Besetzt(i) && form.meineSpielfelder.getFigur(i) == figur)
					return i;
			// -1 means the piece is on no square, on the shelf or beaten.
			return -1;
		}

		/// <summary>
		/// The top-left pixel tells the images apart, e.g. a shown piece from the hidden picture.
		/// </summary>
		static Color Pixel(Image image) { return ((Bitmap)image).GetPixel(0, 0); }

		[Fact]
		public void NewGameAgainstTheComputerPutsTheRedPiecesOnTheShelf()
		{
			using (Game form = NewGame())
			{
				Assert.Equal(new[] { "Spiel", "Optionen", "Hilfe" }, form.Menu.MenuItems.Cast<MenuItem>().Select(m => m.Text));
				Assert.Equal("Bereit", form.statusBar1.Text.Trim());
				Assert.Equal(40, form.red.Figurenanzahl);
				// Counts by type 0 to 11, e.g. 8 scouts (type 2) and 6 bombs (type 11), 40 in all.
				Assert.Equal(new[] { 1, 1, 8, 5, 4, 4, 4, 3, 2, 1, 1, 6 }, form.CounterArray);
				Assert.IsType<Computer>(form.enemie);
				// The shelf lies right of X = 600.
				Assert.True(Enumerable.Range(0, 40).All(i => form.red.getFigur(i).Location.X > 600));
			}
		}

		[Fact]
		public void CounterChangeShowsTheNewCount()
		{
			using (Game form = NewGame())
			{
				form.CounterChange(2, -1);
				form.CounterChange(11, -1);
				form.CounterChange(11, 1);
				// Type 2 went from 8 to 7; the bomb count went down and back up to 6.
				Assert.Equal(7, form.CounterArray[2]);
				Assert.Equal(6, form.CounterArray[11]);
				string text = form.Controls.Find("CounterBox", false)[0].Text;
				// The text lists the counts from type 0 on, so it starts with the single flag.
				Assert.StartsWith("1x", text);
				Assert.Contains("7x", text);
			}
		}

		[Fact]
		public void SetupNeedsAllFortyPiecesAndTheShelfTakesOneBack()
		{
			using (Game form = NewGame())
			{
				Assert.False(BeginEnabled(form));
				for (int i = 0; i < 40; i++)
				{
					Figur figur = form.red.getThis(i);
					figur.setLocation(form.meineSpielfelder.placeFigur(figur, 60 + i));
					form.beginCheck();
					// Begin becomes enabled only once the 40th piece is placed.
					Assert.Equal(i == 39, BeginEnabled(form));
				}

				// The last piece goes back onto the shelf, and another piece takes its square
				Figur last = form.red.getThis(39), first = form.red.getThis(0);
				Mouse(last, "figurMouseDown");
				// The cursor at 700 to the right of the board picture lies over the shelf, where
				// the mouse up drops the piece.
				Cursor.Position = new Point(form.meineSpielfelder.meinFeldBild.getX() + 700, form.meineSpielfelder.meinFeldBild.getY() + 100);
				Mouse(last, "figurMouseUp");
				Assert.True(last.getFigur().Location.X > 600);
				Assert.False(BeginEnabled(form));
				form.meineSpielfelder.nichtBesetzt(60);
				first.setLocation(form.meineSpielfelder.placeFigur(first, 99));
				Mouse(last, "figurMouseDown");
				// Pressing on the piece back on the shelf leaves square 99, now holding the first
				// piece, occupied.
				Assert.True(form.meineSpielfelder.Besetzt(99));
			}
		}

		[Fact]
		public void BeginningPlacesTheHiddenBlueTeam()
		{
			using (Game form = StartedGame())
			{
				Assert.Equal("play", form.getGameMode());
				// The hidden picture every blue piece should show after Begin.
				Color hidden = Pixel(Image.FromFile("pictures/bh.gif"));
				for (int i = 0; i < 40; i++)
				{
					Assert.True(form.meineSpielfelder.Besetzt(i));
					Figur figur = form.meineSpielfelder.getFigur(i);
					Assert.True(figur.sameTeamString("blue"));
					Assert.Equal(hidden, Pixel(figur.getFigur().Image));
				}
				// Forty distinct pieces, so no blue piece stands on two squares.
				Assert.Equal(40, Enumerable.Range(0, 40).Select(i => form.meineSpielfelder.getFigur(i)).Distinct().Count());
			}
		}

		[Fact]
		public void ComputerAnswersWithOneLegalMove()
		{
			using (Game form = StartedGame())
			{
				// Stops early once an attack waits for "OK".
				for (int turn = 0; turn < 30 && !form.ButtonOK; turn++)
				{
					Dictionary<Figur, int> before = Enumerable.Range(0, 100).Where(form.meineSpielfelder.Besetzt)
						.ToDictionary(i => form.meineSpielfelder.getFigur(i), i => i);
					// Red "moved" from 99 to 99 without a fight, so the computer learns nothing
					// and only answers.
					form.enemie.makeTurn(99, 99, 0);
					Assert.True(form.myPlayer.getDran());

					Figur moved;
					int from, to;
					if (form.ButtonOK)
					{
						// An attack: both pieces are shown until "OK"
						moved = before.Keys.Single(f => f.sameTeamString("blue") && f.PlaceThere >= 100);
						from = before[moved];
						to = moved.PlaceThere - 100;
						Assert.True(before.ContainsKey(form.meineSpielfelder.getFigur(to)) && form.meineSpielfelder.getFigur(to).sameTeamString("red"));
					}
					else
					{
						List<Figur> changed = before.Keys.Where(f => SquareOf(form, f) != before[f]).ToList();
						moved = Assert.Single(changed);
						from = before[moved];
						to = SquareOf(form, moved);
						// A move without a fight must go to a square that was empty.
						Assert.DoesNotContain(to, before.Values);
					}
					Assert.True(moved.sameTeamString("blue"));
					Assert.True(moved.movable);
					Assert.DoesNotContain(to, Lakes);
					// Moves within a row step by 1, moves along a column by 10.
					int step = Math.Abs(to - from) < 10 ? Math.Sign(to - from) : 10 * Math.Sign(to - from);
					// A sideways move must stay in its row, so 39 to 40 fails though the squares
					// differ by 1.
					Assert.True(step == 10 * Math.Sign(to - from) ? (to - from) % 10 == 0 : from / 10 == to / 10);
					if (moved.gettype() != 2)
						Assert.Equal(from + step, to);
					// Every square passed over by a scout must have been empty and not a lake.
					for (int square = from + step; square != to; square += step)
						Assert.False(before.ContainsValue(square) || Lakes.Contains(square));
				}
			}
		}

		[Fact]
		public void ComputerTakesAKnownWeakerPieceBesideIt()
		{
			using (Game form = StartedGame())
			{
				// A piece of type 2 or more beats the spy, and the square below it in row 4 must
				// not be a lake so the spy can stand there.
				Figur attacker = Enumerable.Range(30, 10).Select(form.meineSpielfelder.getFigur)
					.First(f => f.movable && f.gettype() >= 2 && !Lakes.Contains(SquareOf(form, f) + 10));
				int target = SquareOf(form, attacker) + 10;
				Figur spy = form.red.getThis(1);
				form.meineSpielfelder.nichtBesetzt(61);
				spy.setLocation(form.meineSpielfelder.placeFigur(spy, target));

				// Tells the computer a red piece went from 61 to target with type 1, so the spy is
				// the only known piece, and the attacker is the only blue piece next to it.
				form.enemie.makeTurn(61, target, 1);

				Assert.True(form.ButtonOK);
				Assert.Equal(100 + target, attacker.PlaceThere);
			}
		}

		static void Attack(Game form, Figur attacker, Figur defender)
		{
			// Marks the attack the same way the computer does and lets ShowEnemie2 carry out the
			// fight.
			attacker.PlaceThere = 100 + SquareOf(form, defender);
			attacker.ShowEnemie2();
		}

		[Fact]
		public void FightsGoByRank()
		{
			using (Game form = StartedGame())
			{
				form.enemie = new Remote(form);
				Figur redSpy = form.red.getThis(1), blueMarshal = form.blue.getThis(33);
				int marshalSquare = SquareOf(form, blueMarshal);
				// The spy attacking the marshal wins and takes its square, shown with its own
				// picture while the beaten marshal is hidden again.
				Attack(form, redSpy, blueMarshal);
				Assert.Equal(marshalSquare, SquareOf(form, redSpy));
				Assert.Equal(-1, SquareOf(form, blueMarshal));
				Assert.Equal(Pixel(Image.FromFile("pictures/r1.gif")), Pixel(redSpy.getFigur().Image));
				Assert.Equal(Pixel(Image.FromFile("pictures/bh.gif")), Pixel(blueMarshal.getFigur().Image));

				Figur redMiner = form.red.getThis(10), blueBomb = form.blue.getThis(34);
				int bombSquare = SquareOf(form, blueBomb);
				// The miner beats the bomb and moves onto its square.
				Attack(form, redMiner, blueBomb);
				Assert.Equal(bombSquare, SquareOf(form, redMiner));

				Figur redFive = form.red.getThis(19), blueFive = form.blue.getThis(19);
				// Equal ranks both leave the board.
				Attack(form, redFive, blueFive);
				Assert.Equal(-1, SquareOf(form, redFive));
				Assert.Equal(-1, SquareOf(form, blueFive));

				Figur redFour = form.red.getThis(15), blueSix = form.blue.getThis(23);
				int sixSquare = SquareOf(form, blueSix);
				// The four loses to the six, which keeps its square.
				Attack(form, redFour, blueSix);
				Assert.Equal(-1, SquareOf(form, redFour));
				Assert.Equal(sixSquare, SquareOf(form, blueSix));
				Assert.False(form.gameover);
			}
			using (Game form = StartedGame())
			{
				Figur redSpy = form.red.getThis(1), blueMarshal = form.blue.getThis(33);
				int spySquare = SquareOf(form, redSpy);
				// Defending, the spy loses to the marshal: it wins only when it attacks.
				Attack(form, blueMarshal, redSpy);
				Assert.Equal(spySquare, SquareOf(form, blueMarshal));
				Assert.Equal(-1, SquareOf(form, redSpy));
			}
		}

		[Fact]
		public void RedKeepsTheTurnAfterTheGameHasEnded()
		{
			using (Game form = NewGame())
			{
				form.gameover = true;
				// After the game is over the turn comes straight back to red.
				form.myPlayer.setNichtDran(60, 50, 0);
				Assert.True(form.myPlayer.getDran());
			}
		}

		[Fact]
		public void NewGameHidesTheBluePiecesAndShowsTheRedOnes()
		{
			using (Game form = StartedGame())
			{
				form.Show();
				form.red.getFigur(5).Hide();
				form.gameover = true;
				// newGame is private and is called by reflection.
				typeof(Game).GetMethod("newGame", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, null);
				Assert.All(Enumerable.Range(0, 40), i => Assert.False(form.blue.getFigur(i).Visible));
				Assert.All(Enumerable.Range(0, 40), i => Assert.True(form.red.getFigur(i).Visible));
			}
		}

		[Fact]
		public void ClosingInfoLeavesTheMainWindowEnabled()
		{
			// A timer polling every 100 ms clicks the single button of the Info window once it is
			// visible; after the handler returns the main form must be enabled.
			using (Game form = NewGame())
			using (Timer timer = new Timer { Interval = 100 })
			{
				form.Show();
				timer.Tick += delegate
				{
					Form info = Application.OpenForms.OfType<Info>().FirstOrDefault();
					if (info != null && info.Visible)
					{
						timer.Stop();
						info.Controls.OfType<Button>().Single().PerformClick();
					}
				};
				timer.Start();
				Call(form, "MMInfo_Click", EventArgs.Empty);
				Assert.True(form.Enabled);
			}
		}

		[Fact]
		public void AClickWithoutADragLeavesThePieceAndTheTurn()
		{
			using (Game form = StartedGame())
			{
				form.enemie = new Remote(form);
				Figur five = form.red.getThis(19);
				Mouse(five, "figurMouseDown");
				Mouse(five, "figurMouseUp");
				// Piece 19, the first five, stays on square 79 and red keeps the turn.
				Assert.Equal(79, SquareOf(form, five));
				Assert.True(form.myPlayer.getDran());
			}
		}

		[Fact]
		public void RedKeepsPlayingWhileItHasAMovablePiece()
		{
			using (Game form = StartedGame())
			{
				form.enemie = new Remote(form);
				// Red hands the turn over, gets it back through makeTurn, and the game goes on
				// while red still has a movable piece.
				form.myPlayer.setNichtDran(60, 60, 0);
				Assert.False(form.myPlayer.getDran());
				form.myPlayer.makeTurn(0, 0, 0);
				Assert.True(form.myPlayer.getDran());
				Assert.False(form.gameover);
			}
		}
	}
}
