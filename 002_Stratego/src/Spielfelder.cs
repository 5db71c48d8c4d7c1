/*
 * Builds a 10x10 Stratego board out of WinForms panels laid over a stretched background picture,
 * and tracks each square's occupant. Spielfelder creates 100 Spielfeld squares, each holding its
 * index, an occupancy flag, an allowed flag and its current Figur, and most of its own methods
 * forward an index to one of them. locateFeld turns pixel coordinates into a square index. Rows
 * 0–5 start not allowed; AllowFields later opens indices 0–60 except eight squares, and Reset
 * closes rows 0–5 again and sends placed figures back.
 */
namespace Stratego {

	public class Spielfeld
	{
		protected System.Windows.Forms.Panel feld;
		private bool besetzt;
		private bool allowed;
		private Figur currentFigur;



		public Stratego myGUI;
		private int thisnumber;	
		

		public  System.Windows.Forms.Panel getFeld()
		{
			 return feld;
		}
	public Spielfeld(int xposition, int yposition, int size, Stratego GUI , int number)
		{
			allowed = true;
			besetzt = false;
			myGUI = GUI;
			thisnumber = number;
			
		
			feld = new System.Windows.Forms.Panel();

			feld.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			feld.Location = new System.Drawing.Point(xposition, yposition);
			feld.Name = "feld";
			feld.Size = new System.Drawing.Size(size, size);
			feld.TabIndex = 2;

			// Squares start hidden and allowed; the panel is only added to the form by
			// Spielfelder.
			feld.Hide();
		}
		//use this method to mark the field that has been chosen by a figure
		public void changecolor(){
				feld.BackColor = System.Drawing.Color.Black;
		}
		public int getNumber(){
			return thisnumber ;
		}
		public System.Drawing.Point getPosition(){
			return feld.Location;
		}
		public bool Besetzt()
		{
			return besetzt;
		}
		public System.Drawing.Point setFigur(Figur givenFigur)
		{
			currentFigur = givenFigur;
			// The link runs both ways: the figure is also told which square it now stands on.
			currentFigur.setCurrentFeld(this);
			besetzt = true;
			// Returns the figure's new location, which is the square shifted 2 right and 29 up; a
			// square at (10,40) yields (12,11).
			int newx = feld.Location.X+2;
			int newy = feld.Location.Y-29;
			return new System.Drawing.Point(newx,newy);
		}
		public Figur getFigur(){
				return currentFigur;
		}
		public void nichtBesetzt()
		{
			// Only the flag is cleared, so getFigur still returns the last figure placed here.
			besetzt = false;
		}
		//dont allow fields
		public void NotAllowed()
		{
			allowed = false;
		}
		//the field is allowed
		public void IsAllowed()
		{
			allowed=true;
		}
		public bool Allowed()
		{
			return allowed;
		}
	}

	public class Spielfeldbild
	{
		
		protected System.Windows.Forms.PictureBox Spielfeldhintergrund;
		private Stratego myGUI;

		public System.Windows.Forms.PictureBox getHintergrund()
		{
			return Spielfeldhintergrund;
		}
		public Spielfeldbild(Stratego GUI,int size,int spacex, int spacey)
		{
			myGUI = GUI;
			Spielfeldhintergrund = new System.Windows.Forms.PictureBox();
			Spielfeldhintergrund.Image = System.Drawing.Image.FromFile("./pictures/Spielfelder.jpg");
			Spielfeldhintergrund.Location = new System.Drawing.Point(spacex,spacey);
			Spielfeldhintergrund.Name = "Spielfeldhintergrund";
			Spielfeldhintergrund.Size = new System.Drawing.Size(size,size);
			Spielfeldhintergrund.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			Spielfeldhintergrund.TabIndex = 1;
			Spielfeldhintergrund.TabStop = false;
			Spielfeldhintergrund.Enabled = false;
			Spielfeldhintergrund.BringToFront();
		}
		public int getX(){
			// Adds the form's Left and Top, turning the picture's form-relative position into the
			// form's outer coordinate space.
			return Spielfeldhintergrund.Location.X + myGUI.Left;
		}
		public int getY(){
			return Spielfeldhintergrund.Location.Y + myGUI.Top;
		}
	}
	public class Spielfelder
	{
		public Spielfeldbild meinFeldBild;
		public Spielfeld ActiveFeld;
		private Stratego myGUI;
		private int FeldSize ;
		public int spacex;
		public int spacey;
		private int Size;
		private int Spielfelderanzahl;
		private Spielfeld[] meineSpielfelder;
		public Spielfelder(Stratego GUI )
		{
			   Spielfelderanzahl =10*10;
				myGUI = GUI;
				spacex = 10;
				spacey = 40;
			
				FeldSize = 60;

				// With 60-pixel squares and 10 per row this is 600, used for both width and
				// height.
				Size = FeldSize * Spielfelderanzahl / 10;

				meinFeldBild = new Spielfeldbild(myGUI, FeldSize * Spielfelderanzahl/10,spacex,spacey);
				GUI.Controls.Add(meinFeldBild.getHintergrund()); 
				meineSpielfelder = new Spielfeld[Spielfelderanzahl];		//the new operator creates a new array of "type"(here Felder) Each slot in the
																		//array has to be initialised by another new(Spielfeld) to make it usefull!!
																		//uninitialised spaces will produce NULL EXCEPTION that are not very helpfull o_o
				for (int i =0 ; i < Spielfelderanzahl; i++)		
				{
					// Row-major layout, e.g. i=23 is column 3, row 2, at (3*60+10, 2*60+40) =
					// (190,160).
					int xposition =  ((i % 10) * FeldSize + spacex);
					int yposition =  ((i / 10) * FeldSize + spacey);
					meineSpielfelder[i] = new Spielfeld(xposition,yposition,FeldSize,myGUI ,i);
					// Indices 0–59 are the first six rows.
					if(i<=59)//if its on the upper half  
					{
						meineSpielfelder[i].NotAllowed();
					}
					GUI.Controls.Add( meineSpielfelder[i].getFeld());
				}
		}


		public int getFelderSize()
		{
			return FeldSize;
		}
		public int getSize()
		{
			return Size;
		}
		public int locateFeld(int x ,int y )
		{
			
			int currentField = 1;
			// The thresholds start at 0, not at spacex/spacey, so callers must pass coordinates
			// already relative to the board.
			int checkx = 0+FeldSize;
			int checky = 0+FeldSize;
			int i;
			int counter = 0;
			for (i =1; i <= Spielfelderanzahl; i++)
			{
				counter++;
				// Walks the squares in order until the point lies left of and above the current
				// square's far edges; e.g. (130,70) matches on i=13, and 12 is returned.
				if( ( x < checkx) && (y < checky))
				{
					currentField = i;
					break;
				}	
				if (counter == 10)
				{
					counter = 0; 
					checky =checky+FeldSize;// Gets another line
					checkx =0+FeldSize;
				}
				else
				{
					checkx = checkx + FeldSize;
				}
				
				if(y > 600)
				{
					
						// Below 600 pixels, the bottom-row index from the x column is stored on
						// every pass.
						currentField = x / FeldSize  + 91 ;
					
				}
				if(x > 600)
				{
					
						// Right of 600 pixels the loop ends at once with i forced to 102, so the
						// game-mode check below decides the result; e.g. y=130 gives 30, returned
						// as 29 unless the mode is "place".
						currentField = y / FeldSize * 10 + 10;
						i = 102;
						break;
				
				}
					
			}
			if(i <= 101)
			{
				return currentField-1;
			}
			if(myGUI.getGameMode() == "place" )
			{
				// In "place" mode a point right of the board yields 102, which isField rejects.
				return 102;
			}
			return currentField-1;
		}
		
		public System.Drawing.Point placeFigur(Figur myFigur, int i)
		{
			return meineSpielfelder[i].setFigur(myFigur);
		}
		public bool Besetzt(int i)
		{
			return meineSpielfelder[i].Besetzt();
		}
		public Figur getFigur(int i)
		{
			return meineSpielfelder[i].getFigur() ;
		}
		public void nichtBesetzt(int i)
		{
			meineSpielfelder[i].nichtBesetzt();
		}
		public void reDrawFigures()
		{
			for(int i=0;i<Spielfelderanzahl;i++)
			{
				if(meineSpielfelder[i].Besetzt())
				{
					meineSpielfelder[i].getFigur().getFigur().BringToFront();
				}
			}
		}

		public void AllowFields()
		{
			//i steht für das Feld 

			for(int i=0; i <=60; i++)
			{
				// The skipped indices are columns 2, 3, 6 and 7 of rows 4 and 5, so those squares
				// stay not allowed.
				if( (i != 42) &&(i!= 43)&&(i!= 46)&&(i!= 47)&&(i!= 52)&&(i!= 53)&&(i!= 56)&&(i!= 57) )
					meineSpielfelder[i].IsAllowed();
			}
		}
		public bool Allowed(int i)
		{
			return meineSpielfelder[i].Allowed();
		}
		
		public int getSpielfelderanzahl()
		{
			return Spielfelderanzahl;
		}
		public System.Windows.Forms.Panel getFeld(int i)
		{
			return meineSpielfelder[i].getFeld();
		}
		public bool isField(int check)//tells us if it really is a vlaid field between 0 and 99 
		{
			if(0<=check && check<100)
				return true;
			return false;
		}
		public void Reset()
		{

			for (int i =0 ; i < Spielfelderanzahl; i++)		
			{
				if(i<=59)//if its on the upper half  
				{
					meineSpielfelder[i].NotAllowed();
				}
				if(Besetzt(i))
				{
					// Each figure on the board is moved back to its stored xpos/ypos and shrunk
					// before the square is marked free.
					getFigur(i).getFigur().Location = new System.Drawing.Point(getFigur(i).xpos,getFigur(i).ypos);
					getFigur(i).MakeSmall();
					nichtBesetzt(i);
				}



			}
		}
	}
}
