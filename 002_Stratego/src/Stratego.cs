/*
 * Main form and entry point of a Stratego game against a computer or network opponent. The
 * constructor reads the savegame folder and builds the board and the local player; a New menu
 * entry then calls createGame, which adds the 40 red pieces, the counter label and the opponent.
 * While GameMode is "place", beginCheck enables the begin button once 40 pieces stand; its click
 * switches to "play" and sets up blue from one of two fixed layouts. The same button later acts as
 * OK to continue a fight, and the end of a game leads through GameOver to newGame, which resets
 * board and teams.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;

namespace Stratego
{
	/// <summary>
	/// Zusammenfassung für Stratego.
	/// </summary>
	public class Stratego : System.Windows.Forms.Form
	{
		
		/// <summary>
		/// Two fixed blue layouts: the value at slot n is the group, 0 to 11, of the blue piece
		/// that CreateBlueTeam places on field n.
		/// </summary>
		private int[] placeArray1 = new int[40] {0,11,11,7,6,3,6,7,3,3,11,3,5,6,8,7,11,5,11,11,4,5,4,4,2,3,1,4,2,6,2,2,8,10,2,2,9,5,2,2};
		private int[] placeArray2 = new int[40] {4,11,6,6,6,11,0,11,5,5,11,3,6,10,9,1,11,3,3,11,3,8,2,5,4,5,3,7,8,2,2,4,2,2,7,7,2,2,2,4};
		
		/// <summary>
		/// Count of pieces per type still on the shelf, shown by CounterBoxText; Reset copies
		/// CounterArrayRestore back into it.
		/// </summary>
		public int[] CounterArray = new int[12]; 
		public int[] CounterArrayRestore = new int[12];
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem MMNeu;
		private System.Windows.Forms.MenuItem MMBeenden;
		private System.Windows.Forms.MenuItem MMOptionen;
		private System.Windows.Forms.MenuItem MMSound;
		private System.Windows.Forms.MenuItem MMLeicht;
		private System.Windows.Forms.MenuItem MMMittel;
		private System.Windows.Forms.MenuItem MMSchwer;
		private System.Windows.Forms.MenuItem MMSpiel;
		private System.Windows.Forms.MenuItem MMMenschUPC;
		private System.Windows.Forms.MenuItem MMSpeichern;
		private System.Windows.Forms.MenuItem MMLaden;
		public System.IO.Stream FileContent;
		public System.Windows.Forms.StatusBar statusBar1;
		private System.Windows.Forms.Button buttonbegin;
		private System.Windows.Forms.Button buttonreset;		
		private System.Windows.Forms.MenuItem MMAnimation;
		public Spielfelder meineSpielfelder;
		public Spielfeld TempFeld;
		/// <summary>
		/// "place" during setup and "play" after the begin click, exposed through getGameMode.
		/// </summary>
		private string GameMode;
		private System.Windows.Forms.MenuItem MMhilfe;
		private System.Windows.Forms.MenuItem MMHilfeWindow;
		private System.Windows.Forms.MenuItem MMInfo;
		private System.Windows.Forms.Label CounterBox;
		/// <summary>
		/// Last line of stratego.ini and the start folder of the save and load dialogs; null if the
		/// file could not be read or is empty.
		/// </summary>
		public string savegamedir;
		/// <summary>
		/// "Computer" or "Remote"; createGame and newGame choose the opponent class from it.
		/// </summary>
		private string gametype;
		private Figur DragFigur;
		/// <summary>
		/// Set by setDragFigur; mouse moves over the form are passed on only while DragFigur is
		/// picked up.
		/// </summary>
		public bool Dragging;
		public Teams red;
		public Teams blue;		
		public bool SoundOn;
		public bool gameover;
		public bool ButtonOK;
		/// <summary>
		/// The opponent; Lokal.setNichtDran passes each finished local move to its makeTurn.
		/// </summary>
		public Player enemie;
		/// <summary>
		/// Field index for each of the 40 blue pieces, filled by CreateBlueTeam.
		/// </summary>
		private int[] FinalPlaceArray;
		private int[] SelectedArray;
		private System.Windows.Forms.MenuItem MMNetzwerk;
		public Lokal myPlayer;
		/// <summary>
		/// False until the first createGame; after that a new Mittel game needs confirmation and
		/// goes through newGame.
		/// </summary>
		private bool running;
		/// <summary>
		/// Piece given to ButtonOKEnable; clicking the button as OK calls its ShowEnemie2.
		/// </summary>
		private Figur FigurContinue;
		public System.Windows.Forms.Panel FightBorder1;
		public System.Windows.Forms.Panel FightBorder2;
		/// <summary>
		/// Erforderliche Designervariable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public Stratego()
		{
			InitializeComponent();
			// The board and the pieces are laid out in pixels, so the form is not scaled to the
			// screen font
			this.AutoScale = false;

			this.SetStyle(ControlStyles.SupportsTransparentBackColor,true);

			//savegamedir einlesen
			try {
				// Each line overwrites savegamedir, so only the last line counts; if the file is
				// missing, a message is shown and startup goes on.
				using (StreamReader sr = new StreamReader ("stratego.ini"))
				{
					String line;

					//Read until you reach end of file
					while ((line = sr.ReadLine()) != null) 
					{
						savegamedir = line;
					}
				}
			}
			catch(Exception ex) 
			{
				MessageBox.Show (this, "Stratego.ini konnte nicht geöffnet werden " + ex.Message); 
			}
			
			FinalPlaceArray = new int[40];
			SelectedArray = new int[40];
			ButtonOK = false;
			gameover = false;
			running = false;
			SoundOn = true;
			Dragging = false;					
			GameMode = "place";
			meineSpielfelder = new Spielfelder(this);
			statusBar1.Text = "  Bereit";
			buttonreset.Enabled = false;			
			myPlayer = new Lokal(this);
			// Two 58 by 10 outlines that stay hidden; createGame adds them to the form and
			// ShowFightBorders moves and shows them.
			this.FightBorder1= new System.Windows.Forms.Panel();
			this.FightBorder1.Width = 58;
			this.FightBorder1.Height = 10;
			this.FightBorder1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.FightBorder1.Hide();
			this.FightBorder2= new System.Windows.Forms.Panel();
			this.FightBorder2.Width = 58;
			this.FightBorder2.Height = 10;
			this.FightBorder2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.FightBorder2.Hide();
		}

		/// <summary>
		/// Die verwendeten Ressourcen bereinigen.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );			
		}

		#region Vom Windows Form-Designer generierter Code
		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung.
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Stratego));
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.MMSpiel = new System.Windows.Forms.MenuItem();
			this.MMNeu = new System.Windows.Forms.MenuItem();
			this.MMMenschUPC = new System.Windows.Forms.MenuItem();
			this.MMLeicht = new System.Windows.Forms.MenuItem();
			this.MMMittel = new System.Windows.Forms.MenuItem();
			this.MMSchwer = new System.Windows.Forms.MenuItem();
			this.MMNetzwerk = new System.Windows.Forms.MenuItem();
			this.MMSpeichern = new System.Windows.Forms.MenuItem();
			this.MMLaden = new System.Windows.Forms.MenuItem();
			this.MMBeenden = new System.Windows.Forms.MenuItem();
			this.MMOptionen = new System.Windows.Forms.MenuItem();
			this.MMSound = new System.Windows.Forms.MenuItem();
			this.MMAnimation = new System.Windows.Forms.MenuItem();
			this.MMhilfe = new System.Windows.Forms.MenuItem();
			this.MMHilfeWindow = new System.Windows.Forms.MenuItem();
			this.MMInfo = new System.Windows.Forms.MenuItem();
			this.statusBar1 = new System.Windows.Forms.StatusBar();
			this.buttonbegin = new System.Windows.Forms.Button();
			this.buttonreset = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.MMSpiel,
																					  this.MMOptionen,
																					  this.MMhilfe});
			// 
			// MMSpiel
			// 
			this.MMSpiel.Index = 0;
			this.MMSpiel.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					this.MMNeu,
																					this.MMSpeichern,
																					this.MMLaden,
																					this.MMBeenden});
			this.MMSpiel.Text = "Spiel";
			// 
			// MMNeu
			// 
			this.MMNeu.Index = 0;
			this.MMNeu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																				  this.MMMenschUPC,
																				  this.MMNetzwerk});
			this.MMNeu.Text = "Neu...";
			// 
			// MMMenschUPC
			// 
			this.MMMenschUPC.Index = 0;
			this.MMMenschUPC.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						this.MMLeicht,
																						this.MMMittel,
																						this.MMSchwer});
			this.MMMenschUPC.Text = "gegen Computer";
			// 
			// MMLeicht
			// 
			this.MMLeicht.Enabled = false;
			this.MMLeicht.Index = 0;
			this.MMLeicht.Text = "Leicht";
			this.MMLeicht.Click += new System.EventHandler(this.MMLeicht_Click);
			// 
			// MMMittel
			// 
			this.MMMittel.Index = 1;
			this.MMMittel.Text = "Mittel";
			this.MMMittel.Click += new System.EventHandler(this.MMMittel_Click);
			// 
			// MMSchwer
			// 
			this.MMSchwer.Enabled = false;
			this.MMSchwer.Index = 2;
			this.MMSchwer.Text = "Schwer";
			this.MMSchwer.Click += new System.EventHandler(this.MMSchwer_Click);
			// 
			// MMNetzwerk
			// 
			this.MMNetzwerk.Enabled = false;
			this.MMNetzwerk.Index = 1;
			this.MMNetzwerk.Text = "Netzwerkspiel";
			this.MMNetzwerk.Click += new System.EventHandler(this.MMNetzwerk_Click);
			// 
			// MMSpeichern
			// 
			this.MMSpeichern.Index = 1;
			this.MMSpeichern.Text = "Speichern...";
			this.MMSpeichern.Click += new System.EventHandler(this.MMSpeichern_Click);
			// 
			// MMLaden
			// 
			this.MMLaden.Index = 2;
			this.MMLaden.Text = "Laden...";
			this.MMLaden.Click += new System.EventHandler(this.MMLaden_Click);
			// 
			// MMBeenden
			// 
			this.MMBeenden.Index = 3;
			this.MMBeenden.Text = "Beenden";
			this.MMBeenden.Click += new System.EventHandler(this.beenden);
			// 
			// MMOptionen
			// 
			this.MMOptionen.Index = 1;
			this.MMOptionen.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.MMSound,
																					   this.MMAnimation});
			this.MMOptionen.Text = "Optionen";
			// 
			// MMSound
			// 
			this.MMSound.Checked = true;
			this.MMSound.Index = 0;
			this.MMSound.Text = "Sound";
			this.MMSound.Click += new System.EventHandler(this.MMSound_Click);
			// 
			// MMAnimation
			// 
			this.MMAnimation.Index = 1;
			this.MMAnimation.Text = "Animation";
			// 
			// MMhilfe
			// 
			this.MMhilfe.Index = 2;
			this.MMhilfe.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					this.MMHilfeWindow,
																					this.MMInfo});
			this.MMhilfe.Text = "Hilfe";
			// 
			// MMHilfeWindow
			// 
			this.MMHilfeWindow.Index = 0;
			this.MMHilfeWindow.Text = "Hilfe";
			this.MMHilfeWindow.Click += new System.EventHandler(this.MMHilfeWindow_Click);
			// 
			// MMInfo
			// 
			this.MMInfo.Index = 1;
			this.MMInfo.Text = "Info";
			this.MMInfo.Click += new System.EventHandler(this.MMInfo_Click);
			// 
			// statusBar1
			// 
			this.statusBar1.Location = new System.Drawing.Point(0, 651);
			this.statusBar1.Name = "statusBar1";
			this.statusBar1.Size = new System.Drawing.Size(770, 16);
			this.statusBar1.SizingGrip = false;
			this.statusBar1.TabIndex = 0;
			this.statusBar1.Text = "statusBar1";
			// 
			// buttonbegin
			// 
			this.buttonbegin.BackColor = System.Drawing.SystemColors.ActiveBorder;
			this.buttonbegin.Enabled = false;
			this.buttonbegin.ForeColor = System.Drawing.SystemColors.ControlText;
			this.buttonbegin.Location = new System.Drawing.Point(624, 16);
			this.buttonbegin.Name = "buttonbegin";
			this.buttonbegin.Size = new System.Drawing.Size(136, 24);
			this.buttonbegin.TabIndex = 1;
			this.buttonbegin.Text = "Spiel beginnen";
			this.buttonbegin.Click += new System.EventHandler(this.buttonbegin_Click);
			// 
			// buttonreset
			// 
			this.buttonreset.ForeColor = System.Drawing.SystemColors.ControlText;
			this.buttonreset.Location = new System.Drawing.Point(624, 48);
			this.buttonreset.Name = "buttonreset";
			this.buttonreset.Size = new System.Drawing.Size(136, 32);
			this.buttonreset.TabIndex = 2;
			this.buttonreset.Text = "Aufstellung Zurücksetzen";
			this.buttonreset.Click += new System.EventHandler(this.buttonreset_Click);
			// 
			// Stratego
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.SystemColors.ActiveBorder;
			this.ClientSize = new System.Drawing.Size(770, 667);
			this.Controls.Add(this.buttonreset);
			this.Controls.Add(this.buttonbegin);
			this.Controls.Add(this.statusBar1);
			this.ForeColor = System.Drawing.SystemColors.ActiveBorder;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.ImeMode = System.Windows.Forms.ImeMode.Off;
			this.Menu = this.mainMenu1;
			this.Name = "Stratego";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Stratego 0.29";
			this.TransparencyKey = System.Drawing.Color.LightGray;
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Stratego_MouseMove);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Der Haupteinstiegspunkt für die Anwendung.
		/// </summary>
		[STAThread]
		static void Main() 
		{

			Application.Run(new Stratego());
		}

		private void beenden(object sender, System.EventArgs e)
		{
			// Disposing the main form destroys its window, which ends the message loop started in
			// Main.
			Dispose(true);
		}

		private void MMMittel_Click(object sender, System.EventArgs e)
		{
			MMLeicht.Checked=false;
			MMMittel.Checked=true;
			MMSchwer.Checked=false;
			gametype="Computer";
			// The first game creates the teams and controls; later ones reuse them through
			// newGame, and only if the player confirms.
			if (running == false)
			{
				createGame();
			}
			else
			{
				DialogResult result = MessageBox.Show(this, "Wollen Sie das laufende Spiel wirklich abbrechen?", "Neues Spiel", MessageBoxButtons.YesNo, MessageBoxIcon.None);
				if(result == DialogResult.Yes)
				{
					newGame();
				}
			}
		}

		/// <summary>
		/// Leicht and Schwer only move the check mark; both start disabled.
		/// </summary>
		private void MMLeicht_Click(object sender, System.EventArgs e)
		{
			MMLeicht.Checked=true;
			MMMittel.Checked=false;
			MMSchwer.Checked=false;
		}

		private void MMSchwer_Click(object sender, System.EventArgs e)
		{
			MMLeicht.Checked=false;
			MMMittel.Checked=false;
			MMSchwer.Checked=true;
		}

		private void MMSound_Click(object sender, System.EventArgs e)
		{
			// Toggles the check mark and SoundOn together, so the two always match.
			if (MMSound.Checked == false)
				{
					MMSound.Checked=true;	
					SoundOn = true;
				}
				else
				{
					MMSound.Checked=false;
					SoundOn = false;
				}

		}

		private void MMSpeichern_Click(object sender, System.EventArgs e)
		{
			System.IO.Stream myStream;
			SaveFileDialog saveFileDialog1 = new SaveFileDialog();
			saveFileDialog1.InitialDirectory = savegamedir;
			saveFileDialog1.Filter = "All files (*.*)|*.*|Stratego-Savegame (*.str)|*.str";
			// FilterIndex counts from 1, so 2 preselects the .str filter; RestoreDirectory puts
			// the working directory back after the dialog closes.
			saveFileDialog1.FilterIndex = 2 ;
			saveFileDialog1.RestoreDirectory = true;
			if(saveFileDialog1.ShowDialog() == DialogResult.OK)
			{
				if((myStream = saveFileDialog1.OpenFile())!= null)
				{
					//Test bilden....
					byte[] test = new byte[4] {0x31, 0x32, 0x02, 0x03};
					myStream.Write(test,0,4);

					myStream.Close();
				}
			}
		}

		private void MMLaden_Click(object sender, System.EventArgs e)
		{
			System.IO.Stream myStream;
			OpenFileDialog openFileDialog1 = new OpenFileDialog();
			openFileDialog1.InitialDirectory = savegamedir;
			openFileDialog1.Filter = "All files (*.*)|*.*|Stratego-Savegame (*.str)|*.str";
			openFileDialog1.FilterIndex = 2 ;
			openFileDialog1.RestoreDirectory = true;
			if(openFileDialog1.ShowDialog() == DialogResult.OK)
			{
				if((myStream = openFileDialog1.OpenFile()) != null)
				{
					FileContent = myStream;

					myStream.Close();		
				}
			}
		}

		public string getGameMode()
		{
			return GameMode;
		}

		private void buttonbegin_Click(object sender, System.EventArgs e)
		{
			// The button has two roles, told apart by its text: "Spiel beginnen" starts play, and
			// "OK" continues a fight after ButtonOKEnable.
			if (buttonbegin.Text == "Spiel beginnen")
			{
				GameMode="play";
				// A game that follows an ended one starts without the end flag
				gameover = false;
				meineSpielfelder.AllowFields();
				CreateBlueTeam();
				meineSpielfelder.reDrawFigures();
				buttonreset.Enabled= false;
				// From here on it serves as OK and stays disabled until ButtonOKEnable; the reset
				// button stays hidden until newGame shows it again.
				buttonbegin.Text = "OK";
				buttonbegin.Enabled = false;
				buttonreset.Hide();
			}
			else
			{
				// Undoes the highlight set by ButtonOKEnable and disables the button before the
				// fight goes on.
				buttonbegin.BackColor= System.Drawing.SystemColors.ActiveBorder;
				buttonbegin.ForeColor= System.Drawing.SystemColors.ControlText;
				buttonbegin.Enabled=false;
				ButtonOK=false;
				FigurContinue.ShowEnemie2();
			}
		}

		private void buttonreset_Click(object sender, System.EventArgs e)
		{
			Reset();
		}

		public void beginCheck()
		{
			int FigurCounter=0;
			// Counts occupied fields from index 60 to the last one; begin is allowed only at
			// exactly 40, so 39 or any other count disables it.
			for(int i=60; i<=meineSpielfelder.getSpielfelderanzahl()-1; i++)
			{
				if (meineSpielfelder.Besetzt(i)==true)
				{
					FigurCounter+=1;
				}	
			}
			if(FigurCounter==40)
			{
				buttonbegin.Enabled=true;
			}
			else
				buttonbegin.Enabled=false;
		}

		private void Stratego_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Dragging is tested first, so DragFigur is not read before setDragFigur has set it.
			if(Dragging && DragFigur.PickedUp)
			{
				DragFigur.MouseMove();
			}
		}

		public void setDragFigur(Figur my)
		{
			DragFigur = my;
			Dragging = true;
		}
		
		public void CreateBlueTeam()
		{
			blue = new Teams (this, "blue");
			
			//randomize-teil...			
			
			int Picker=0;
			int PlaceCounter=1;
			System.Random rnd = new System.Random();
			while (PlaceCounter<3)
			{
				// Next(1,3) excludes its upper bound, so Picker is 1 or 2 and one layout is always
				// cloned; the break leaves the loop after one pass.
				Picker = rnd.Next(1,3);
				if (Picker == 1)
				{							
					SelectedArray = (int[])placeArray1.Clone();
				}
				if (Picker == 2)
				{						
					SelectedArray = (int[])placeArray2.Clone();
				}
				Console.WriteLine(Convert.ToString(Picker));
				break;
			}

			int PlaceFigur=0;
			for (int i=0; i<40;i++)
			{
				// PlaceFigur is the group of blue piece i and steps up at these indices: piece 0
				// is in group 0, piece 1 in group 1, pieces 2 to 9 in group 2, and pieces 34 to 39
				// in group 11.
				if (i==1 || i==2 || i==10 || i==15 || i==19 || i==23 || i==27 || i==30 || i==32 || i==33 || i==34)
				{
					PlaceFigur+=1;
				}
				// Takes the first free slot of the piece's group; with placeArray1, piece 2 (group
				// 2) gets slot 24, and piece 3 then gets slot 28.
				for (int n=0; n<40; n++)
				{
					if (SelectedArray[n] == PlaceFigur)
					{
						// Marks the slot as used so the next search for the same value finds the
						// next slot; this is a copy, so the setup array stays whole for a later game.
						SelectedArray[n] = 99;
						FinalPlaceArray[i]=n;
						break;
					}

				}
			}
			
			// One pass per field from index 60 on, the range beginCheck counts; each blue piece
			// joins the form, gets its hiding image and moves to its field from FinalPlaceArray.
			for (int j=0; j<meineSpielfelder.getSpielfelderanzahl()-60; j++)
			{
				this.Controls.Add(blue.getFigur(j));
				blue.getThis(j).MakeNormal();
				blue.getThis(j).LoadHidingImage();
				blue.getFigur(j).Location = meineSpielfelder.placeFigur(blue.getThis(j), FinalPlaceArray[j]);
			}
		}
		
		/// <summary>
		/// A piece left (delta -1) or came back to (delta 1) the shelf: changes the count of its
		/// type and shows the counts.
		/// </summary>
		public void CounterChange(int type, int delta)
		{
			CounterArray[type] += delta;
			CounterBoxText();
		}

		private void CounterBoxText()
		{
			// Two columns, types 0 to 5 on the left and 6 to 11 on the right, one row per pair,
			// spaced by blank lines.
			CounterBox.Text = Convert.ToString(CounterArray[0]) + "x               " + Convert.ToString(CounterArray[6]) + "x\n\n\n\n\n\n" +
			Convert.ToString(CounterArray[1]) + "x               " + Convert.ToString(CounterArray[7]) + "x\n\n\n\n\n" + 
			Convert.ToString(CounterArray[2]) + "x               " + Convert.ToString(CounterArray[8]) + "x\n\n\n\n\n\n" +
			Convert.ToString(CounterArray[3]) + "x               " + Convert.ToString(CounterArray[9]) + "x\n\n\n\n\n\n" +
			Convert.ToString(CounterArray[4]) + "x               " + Convert.ToString(CounterArray[10]) + "x\n\n\n\n\n\n" +
			Convert.ToString(CounterArray[5]) + "x               " + Convert.ToString(CounterArray[11]) + "x";
		}

		/// <summary>
		/// Runs for the first Mittel game only, but on every Netzwerk click; later Mittel games go
		/// through newGame and reuse these controls.
		/// </summary>
		private void createGame()
		{
			this.Controls.Add(this.FightBorder1);
			this.Controls.Add(this.FightBorder2);
			running = true;
			buttonreset.Enabled=true;
			TempFeld = new Spielfeld(0,0,0,this,0);
			red = new Teams (this, "red");
			for (int i=0; i<40; i++)
			{	
				this.Controls.Add(red.getFigur(i));				
			}
			
			// The counter label is created only here, so CounterBoxText and CounterChange need
			// createGame to have run first.
			CounterBox = new System.Windows.Forms.Label();
			CounterBox.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			CounterBox.ForeColor = System.Drawing.SystemColors.ControlText;
			CounterBox.Location = new System.Drawing.Point(670, 168);
			CounterBox.Name = "CounterBox";
			CounterBox.Size = new System.Drawing.Size(100, 450);
			CounterBox.TabIndex = 3;
			CounterBoxText();
			this.Controls.Add(CounterBox);
			
			if (gametype == "Computer")
			{
				enemie = new Computer (this);
			}
			else
			{
				enemie = new Remote (this);

			}
		}

		private void MMNetzwerk_Click(object sender, System.EventArgs e)
		{
			gametype = "Remote";
			createGame();
		}

		private void MMHilfeWindow_Click(object sender, System.EventArgs e)
		{
			Hilfe Hilfeframe = new Hilfe();
			Hilfeframe.ShowDialog(this);
		}

		public void DisposeMe()
		{
			Dispose(true);
		}

		private void MMInfo_Click(object sender, System.EventArgs e)
		{
			Info Infoframe = new Info();
			Infoframe.ShowDialog(this);

		}
	
		private void newGame()
		{
			GameMode="place";
			// Gives the local player the turn again; Lokal ignores the three arguments, and after
			// GameOver the gameover flag skips its loss check.
			myPlayer.makeTurn(1,1,1);
			buttonreset.Enabled= true;
			buttonbegin.Text = "Spiel beginnen";
			// The red pieces go back to the shelf; beginCheck enables the button once all 40 stand
			buttonbegin.Enabled = false;
			buttonreset.Show();
			buttonreset.Enabled=true;
			Reset();
			if (gametype == "Computer")
			{
				enemie = new Computer (this);
			}
			else
			{
				enemie = new Remote (this);
			}
		}

		private void Reset()
		{
			meineSpielfelder.Reset();
			// Blue is null until the first begin click, so only an existing blue team is reset.
			if (blue != null)
			{
				blue.Reset();
			}
			red.Reset();
			
			// Restores all 12 counts from CounterArrayRestore before the label is redrawn.
			for (int i=0; i<=11;i++)
			{
				CounterArray[i]=CounterArrayRestore[i];
			}
			CounterBoxText();
		}

		/// <summary>
		/// Shows every blue piece with its normal image, so the hidden layout is revealed before
		/// the end dialogs.
		/// </summary>
		public void GameWon()
		{
			for (int i=0; i<blue.Figurenanzahl; i++)
			{
				blue.getThis(i).LoadNormalImage();
			}
			MessageBox.Show(this, "Sie haben Gewonnen", "Kampf-Ereignis", MessageBoxButtons.OK, MessageBoxIcon.Information);
			GameOver();
		}

		/// <summary>
		/// Same reveal as GameWon, followed by the loss message.
		/// </summary>
		public void GameLost()
		{
			for (int i=0; i<blue.Figurenanzahl; i++)
			{
				blue.getThis(i).LoadNormalImage();
			}
			MessageBox.Show(this, "Sie haben verloren", "Kampf-Ereignis", MessageBoxButtons.OK, MessageBoxIcon.Information);
			GameOver();
		}

		public void GameOver()
		{
			// Set before the question, so the makeTurn call inside newGame skips its loss check;
			// answering No disposes the main form.
			this.gameover = true;
			DialogResult result = MessageBox.Show(this, "Neues Spiel?", "Stratego", MessageBoxButtons.YesNo);
			if (result == DialogResult.Yes)
			{
				this.newGame();
			}
			else
			{
				DisposeMe();
			}
		}
		
		/// <summary>
		/// Highlights the begin button as OK and stores the piece; the next click takes the else
		/// branch of buttonbegin_Click.
		/// </summary>
		public void ButtonOKEnable(Figur myFigur)
		{
			this.ButtonOK = true;
			this.buttonbegin.BackColor = System.Drawing.SystemColors.Highlight;
			this.buttonbegin.ForeColor = System.Drawing.SystemColors.ControlLight;
			this.buttonbegin.Enabled = true;
			this.FigurContinue = myFigur;
		}

		public void ShowFightBorders(Point L1, Point L2)
		{
			this.FightBorder1.Location = L1;
			// BringToFront puts each outline above the pieces, which are controls on the same
			// form.
			this.FightBorder1.BringToFront();
			this.FightBorder1.Show();
			this.FightBorder2.Location = L2;
			this.FightBorder2.BringToFront();
			this.FightBorder2.Show();
		}

		public void HideFightBorders()
		{
			this.FightBorder1.Hide();
			this.FightBorder2.Hide();
		}

	}
}
