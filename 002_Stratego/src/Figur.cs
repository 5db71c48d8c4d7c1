/*
 * Represents one playing piece as a WinForms PictureBox plus a hidden ghost copy, and turns mouse
 * events on it into moves on the board held by the Stratego form. In place mode a press picks the
 * piece up, mouse moves drag it freely, and a second press or a release drops it through
 * placeModePlace onto a square or back onto the shelf. In play mode a press selects a movable red
 * piece and shows the ghost on its square, mouse moves call PlaceCheck to record a target in
 * PlaceThere, and the release commits through playModePlace. PlaceThere holds -1 for no move, a
 * square number for a plain move, or 100 plus the square for an attack, which the fight methods
 * decode by subtracting 100. Finish then reports the old square, the new square and any type
 * revealed by a fight to the player object.
 */
using System;
using System.Linq;
using System.Security;
using System.Drawing;
using System.Windows.Forms;
using System.Media;
using LORVITRA.IO;

namespace Stratego
{
    // class Figur for all figures belonging to the player
    public class Figur
    {
        /// <summary>
        /// Square the piece stands on; it is the form's TempFeld whenever the piece is off the
        /// board (after construction, after a return to the shelf and after Reset).
        /// </summary>
        Spielfeld currentFeld;
        /// <summary>
        /// pressed makes successive presses alternate between picking up and dropping; typeseen is
        /// set by Fight and read and cleared by Finish; gegangen records whether playModePlace made
        /// a move or an attack.
        /// </summary>
        bool pressed, typeseen, gegangen;
        /// <summary>
        /// Set once the piece is dragged in place mode and cleared again on the drop.
        /// </summary>
        public Boolean PickedUp;
        /// <summary>
        /// xpos and ypos are the shelf position a piece returns to in placeModePlace; PlaceThere
        /// uses the -1 / square / 100 plus square encoding described above.
        /// </summary>
        public int xpos, ypos, PlaceThere;
        /// <summary>
        /// Size used by MakeNormal and by the ghost; MakeSmall uses 50 by 80 instead.
        /// </summary>
        int xsize, ysize;
        /// <summary>
        /// type selects the image file and is compared in Fight; oldField is captured at the start
        /// of playModePlace so Finish can report where the move started.
        /// </summary>
        int type, oldField;
        /// <summary>
        /// team "red" is the side that can be moved with the mouse, and its first letter starts
        /// every image file name; name appears in status bar messages.
        /// </summary>
        string team, name;
        public bool movable;
        /// <summary>
        /// Set when a piece is selected in play mode so mouse moves run the direction checks
        /// instead of the free drag; cleared only by Reset.
        /// </summary>
        bool blockMoving;
        PictureBox figur;
        /// <summary>
        /// Second box showing the same image, placed on the piece's current square while it is
        /// selected.
        /// </summary>
        PictureBox ghost;
        Stratego myGUI;

        // Constructor for class Figur where parameters are loaded and the image shown
        public Figur(Stratego GUI, int mytype, bool mov, string myname, string myteam, int posx, int posy)
        {
            typeseen = false;
            xsize = 58;
            ysize = 90;
            xpos = posx;
            ypos = posy;
            PlaceThere = 0;
            blockMoving = false;
            team = myteam;
            movable = mov;
            type = mytype;
            name = myname;
            pressed = false;
            PickedUp = false;
            myGUI = GUI;
            // The piece starts on TempFeld until a placement gives it a real square.
            currentFeld = myGUI.TempFeld;
            figur = new PictureBox();
            //
            // figur
            //
            figur.SizeMode = PictureBoxSizeMode.StretchImage;
            figur.Location = new Point(xpos,ypos);
            figur.Size = new Size(50,80);
            figur.BorderStyle = System.Windows.Forms.BorderStyle.None;
            figur.BackColor = Color.Transparent;
            // The file name is the team initial plus the type, so team "red" with type 5 loads
            // "./pictures/r5.gif".
            figur.Image = Image.FromFile("./pictures/" + team.Substring(0, 1) + type.ToString() + ".gif");
			figur.Name = "Figur";
			figur.TabIndex = 0;
			// All four mouse handlers are attached to the figur box; the ghost gets none.
			figur.MouseUp += new MouseEventHandler(this.figurMouseUp);
			figur.MouseEnter += new EventHandler(this.figurMouseEnter);			
			figur.MouseMove += new MouseEventHandler(this.figurMouseMove);			
			figur.MouseDown += new MouseEventHandler(this.figurMouseDown);			
            //ghost
            ghost = new PictureBox();
            ghost.SizeMode = PictureBoxSizeMode.StretchImage;
            ghost.BorderStyle = System.Windows.Forms.BorderStyle.None;
            ghost.BackColor = Color.Transparent;
            ghost.Size = new Size(xsize,ysize);
            // The ghost shows the figur's image at the larger xsize by ysize size, while figur
            // starts at 50 by 80.
            ghost.Image = getFigur().Image;
            ghost.Hide();
            // Only the ghost is added to the form's controls here; the figur box is exposed
            // through getFigur.
            myGUI.Controls.Add(ghost);
		}

        // return PictureBox -> whole figure;
        public PictureBox getFigur()
        {
            return figur;
        }

        // called when the user picks up a figur (personal)
        void figurMouseDown (object sender, MouseEventArgs e)
        {
            // only allow when red and when it is the turn of sb. from red
            if (team == "red" && myGUI.myPlayer.getDran() && !myGUI.ButtonOK)
            {
                // Play mode; any other mode string is handled as place mode below.
                if (myGUI.getGameMode() == "play")
                {

                    if (movable)
                    {
                        // A second press on an already selected piece works as a release: it plays
                        // the drop sounds and commits the target through playModePlace.
                        if (pressed)
                        {
                            myGUI.statusBar1.Text = "  Bereit";
                            pressed = false;
                            if (myGUI.SoundOn)
                            {
                                int effekt, i;
                                Random r = new Random();
                                // Plays eight clips, each chosen at random from l1 to l8, since
                                // Random.Next excludes its upper bound of 9.
                                for (i = 1; i < 9; i++)
                                {
                                    effekt = r.Next(1, 9);
                                    Sound.Play(".\\sounds\\l" + Convert.ToString(effekt) + ".wav");
                                }
                            }
                            playModePlace();
                            return;
                        }
                        pressed = true;
                        // Type 2 has its own selection sound; every other type picks from s1 to
                        // s3.
                        if (type == 2)
                        {
                            if (myGUI.SoundOn)
                            {
                                Sound.Play(".\\sounds\\2.wav");
                            }
                        }
                        else
                        {
                            if (myGUI.SoundOn)
                            {
                                int effekt, i;
                                Random r = new Random();
                                for (i = 1; i < 4; i++)
                                {
                                    effekt = r.Next(1, 4);
                                    Sound.Play(".\\sounds\\s" + Convert.ToString(effekt) + ".wav");
                                }
                            }
                        }
                        // From here on mouse moves only offer neighbouring or straight-line
                        // squares through PlaceCheck instead of dragging the piece freely.
                        blockMoving = true;
                        // No target yet: released without a move, the piece stays where it is
                        PlaceThere = -1;
                        myGUI.statusBar1.Text = "  " + name + " wurde selektiert";
                        ShowGhost();
                        return;
                    }
                    else
                    {
                        // Pieces that cannot move only play a sound for types 0 and 11 and are
                        // never selected.
                        if (type == 0 && myGUI.SoundOn)
                        {
                            Sound.Play(".\\sounds\\0.wav");
                        }
                        if (type == 11 && myGUI.SoundOn)
                        {
                            Sound.Play(".\\sounds\\11.wav");
                            return;
                        }
                    }
                }
                // placemode
                else
                {
                    // In place mode a second press drops the piece, the same as a release.
                    if (pressed)
                    {
                        myGUI.statusBar1.Text = "  Bereit";
                        pressed = PickedUp = myGUI.Dragging = false;
                        placeModePlace();
                        return;
                    }
                    pressed = true;
                    // pic came from the shelf
                    if (figur.Location.X > 600)
                    {
                        myGUI.CounterChange(type, -1);
                        MakeNormal();
                    }
                    myGUI.statusBar1.Text = "  " + name + " wurde selektiert";
                    // Frees the square the piece leaves; for a piece taken from the shelf
                    // currentFeld is still TempFeld.
                    currentFeld.nichtBesetzt();
                }
            }
        }

        // called when the pictures is moved 
        void figurMouseMove (object sender, MouseEventArgs e) 
        {
            // Place mode drag: the piece simply follows the cursor and is registered with the form
            // as the one being dragged.
            if (pressed && !blockMoving)
            {
                PickedUp = true;
                myGUI.setDragFigur(this);
                MouseMove();
            }
            if (pressed && blockMoving)
            {
                // Converts the screen cursor position into board coordinates, with a horizontal
                // offset of 5 pixels.
                int x = Control.MousePosition.X - myGUI.meineSpielfelder.meinFeldBild.getX() + 5;
                int y = Control.MousePosition.Y - myGUI.meineSpielfelder.meinFeldBild.getY();
                int size = myGUI.meineSpielfelder.getFelderSize();
                int distance;
                Boolean blocked;
                // left
                if (type == 2)
                {
                    blocked = false;
                    if (x < currentFeld.getFeld().Location.X)
                    {
                        if (y > currentFeld.getFeld().Location.Y)
                        {
                            if (y < currentFeld.getFeld().Location.Y + size && x>10)
                            {
                                // Example with size 50 and the current square at X 200: a cursor
                                // at x 110 gives (200 - 110 + 50) / 50 = 2, so the target is two
                                // squares to the left.
                                distance = (currentFeld.getFeld().Location.X - x + size) / size;
                                // Checks only the squares strictly between start and target; for a
                                // distance of 2 from square 34 that is square 33.
                                for (int i = (currentFeld.getNumber() - 1); i >= (currentFeld.getNumber() - distance+1); i--)
                                {
                                    if (myGUI.meineSpielfelder.Besetzt(i))
                                    {
                                        blocked = true;
                                    }
                                }
                                if(!blocked)
                                    PlaceCheck(currentFeld.getNumber() - distance); 
                            }
                        }
                    }
                    // right
                    if (x > currentFeld.getFeld().Location.X+size)
                    {
                        if (y > currentFeld.getFeld().Location.Y)
                        {
                            if (y < currentFeld.getFeld().Location.Y + size && x<myGUI.meineSpielfelder.getSize())
                            {
                                // Example with the square at X 200 and size 50: a cursor at x 330
                                // gives 130 / 50 = 2, so the target is the current number plus 2.
                                distance = (x - currentFeld.getFeld().Location.X) / size;
                                for (int i = (currentFeld.getNumber() + 1); i <= (currentFeld.getNumber() + distance-1); i++)
                                {
                                    if (myGUI.meineSpielfelder.Besetzt(i))
                                    {
                                        blocked = true;
                                    }
                                }
                                if (!blocked)
                                    PlaceCheck(currentFeld.getNumber() + distance);
                            }
                        }
                    }
                    // up
                    if (y < currentFeld.getFeld().Location.Y && y>45)
                    {
                        if (x > currentFeld.getFeld().Location.X)
                        {
                            if (x < currentFeld.getFeld().Location.X + size)
                            {
                                // Vertical steps move by 10 square numbers, so each row of the
                                // board holds ten numbered squares.
                                distance = ((currentFeld.getFeld().Location.Y - y + size) / size);
                                for (int i = (currentFeld.getNumber() - 10); i >= (currentFeld.getNumber() - distance* 10+1); i-=10)
                                {
                                    if (myGUI.meineSpielfelder.Besetzt(i))
                                    {
                                        blocked = true;
                                    }
                                }
                                if (!blocked)
                                    PlaceCheck(currentFeld.getNumber() - distance * 10);
                            }
                        }
                    }
                    // down
                    if (y > currentFeld.getFeld().Location.Y + size && y < myGUI.meineSpielfelder.getSize())
                    {
                        if (x > currentFeld.getFeld().Location.X)
                        {
                            if (x < (currentFeld.getFeld().Location.X + size))
                            {
                                distance = (y - currentFeld.getFeld().Location.Y) / size;
                                // Same blocking test downwards, stepping by 10 over the squares
                                // between start and target.
                                for (int i = (currentFeld.getNumber() + 10); i <= (currentFeld.getNumber() + distance * 10 - 1); i += 10)
                                {
                                    if (myGUI.meineSpielfelder.Besetzt(i))
                                    {
                                        blocked = true;
                                    }
                                }
                                if (!blocked)
                                    PlaceCheck(currentFeld.getNumber() + distance * 10);
                            }
                        }
                    }
                    //inside
                    if (x > currentFeld.getFeld().Location.X)
                    {
                        if (x < (currentFeld.getFeld().Location.X + size))
                        {
                            if (y > currentFeld.getFeld().Location.Y)
                            {
                                if (y < currentFeld.getFeld().Location.Y + size)
                                {
                                    figur.Location = new Point(currentFeld.getFeld().Location.X + 2, currentFeld.getFeld().Location.Y - 29);
                                    PlaceThere = -1;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // left
                    if (x < currentFeld.getFeld().Location.X)
                    {
                        if (y > currentFeld.getFeld().Location.Y)
                        {
                            if (y < currentFeld.getFeld().Location.Y + size && x>10)
                            {
                                PlaceCheck(currentFeld.getNumber() - 1);
                            }
                        }
                    }
                    // right
                    if (x > currentFeld.getFeld().Location.X+size)
                    {
                        if (y > currentFeld.getFeld().Location.Y)
                        {
                            if (y < currentFeld.getFeld().Location.Y + size && x<myGUI.meineSpielfelder.getSize())
                            {
                                PlaceCheck(currentFeld.getNumber() + 1);
                            }
                        }
                    }
                    // up
                    if (y < currentFeld.getFeld().Location.Y && y>45)
                    {
                        if (x > currentFeld.getFeld().Location.X)
                        {
                            if (x < currentFeld.getFeld().Location.X + size)
                            {
                                PlaceCheck(currentFeld.getNumber() - 10);
                            }
                        }
                    }
                    // down
                    if (y > currentFeld.getFeld().Location.Y + size && y < myGUI.meineSpielfelder.getSize())
                    {
                        if (x > currentFeld.getFeld().Location.X)
                        {
                            if (x < (currentFeld.getFeld().Location.X + size))
                            {
                                PlaceCheck(currentFeld.getNumber() + 10);
                            }
                        }
                    }
                    //inside
                    if (x > currentFeld.getFeld().Location.X)
                    {
                        if (x < (currentFeld.getFeld().Location.X + size))
                        {
                            if (y > currentFeld.getFeld().Location.Y)
                            {
                                if (y < currentFeld.getFeld().Location.Y + size)
                                {
                                    figur.Location = new Point(currentFeld.getFeld().Location.X + 2, currentFeld.getFeld().Location.Y - 29);
                                    PlaceThere = -1;
                                }
                            }
                        }
                    }
                }
                // Keeps the moving piece drawn above other pieces.
                figur.BringToFront();
            }
        }

        // called when the user lets go / lands with the mouse
        void figurMouseUp (object sender, MouseEventArgs e)
        {
            // In play mode a release commits the selected move; in place mode it drops the dragged
            // piece.
            if(myGUI.getGameMode()=="play")
            {
                if (pressed)
                {
                    pressed = false;
                    if (myGUI.SoundOn)
                    {
                        int effekt, i;
                        Random r = new Random();
                        for (i = 1; i < 9; i++)
                        {
                            effekt = r.Next(1, 9);
                            Sound.Play(".\\sounds\\l" + Convert.ToString(effekt) + ".wav");
                        }
                    }
                    // The ghost is hidden before the move so it does not stay on the old square.
                    HideGhost();
                    playModePlace();
                    return;
                }
            }
            // Place Mode
            else
            {
                if(pressed)
                {
                    pressed = PickedUp = myGUI.Dragging = false;
                    placeModePlace();
                }
            }
        }

        // what to do when the player lets go in place mode?
        void placeModePlace()
        {
            // Shifts the cursor by the board's spacing so locateFeld works on square coordinates.
            int x = Control.MousePosition.X - myGUI.meineSpielfelder.meinFeldBild.getX() - (myGUI.meineSpielfelder.spacex-5);
            int y = Control.MousePosition.Y - myGUI.meineSpielfelder.meinFeldBild.getY() - myGUI.meineSpielfelder.spacey;
            // A result of 102 is handled as a drop back onto the shelf.
            int feldnumber = myGUI.meineSpielfelder.locateFeld(x, y);
            // put back
            if (feldnumber == 102)
            {
                // Returns the piece to its shelf position at small size and adds it back to its
                // counter.
                figur.Location = new Point(xpos, ypos);
                myGUI.CounterChange(type, 1);
                MakeSmall();
                // Back on the shelf it stands on no square
                currentFeld = myGUI.TempFeld;
                myGUI.beginCheck();
                return;
            }
            else
            {
                // Allowed decides which squares accept this piece at the moment.
                if (myGUI.meineSpielfelder.Allowed(feldnumber))
                {
                    // figure on the field that is being overwritten
                    if (myGUI.meineSpielfelder.Besetzt(feldnumber))
                    {
                        // Dropping onto an occupied square places this piece there and leaves the
                        // displaced piece selected, so the next press on it picks it up;
                        // beginCheck is not run in this case.
                        myGUI.meineSpielfelder.getFigur(feldnumber).pressed = true;
                        myGUI.meineSpielfelder.getFigur(feldnumber).figur.BringToFront();
                        myGUI.statusBar1.Text = "  " + myGUI.meineSpielfelder.getFigur(feldnumber).name + " wurde selektiert";
                        figur.Location = myGUI.meineSpielfelder.placeFigur(this, feldnumber);
                        return;
                    }
                    else
                    {
                        // Plain placement onto a free square: the board places the piece, redraws
                        // and then runs beginCheck.
                        figur.Location = myGUI.meineSpielfelder.placeFigur(this, feldnumber);
                        myGUI.meineSpielfelder.reDrawFigures();
                        // beginCheck runs after a placement onto an empty square or a drop onto
                        // the shelf, not after a swap.
                        myGUI.beginCheck();
                        myGUI.statusBar1.Text = "  Bereit";
                        return;
                    }
                }
                else // not allowed to be placed here
                {
                    myGUI.statusBar1.Text = "  Sie können diese Figur auf diesem Feld zurzeit nicht plazieren";
                    if (myGUI.SoundOn)
                    {
                        Sound.Play(".\\sounds\\noplacing.wav");
                    }
                    // The piece stays held, so the next press or release tries another square.
                    pressed = true;
                    return;
                }
            }
        }

        // what will happen to this figur if let go?
        public void playModePlace()
        {
            // Records the starting square before any move so Finish can report it.
            gegangen = false;
            oldField = currentFeld.getNumber();
            // figs that are gone
            if (PlaceThere > 99)
            {
                ShowEnemie();
                gegangen = true;
            }
            else
                // normal moving
                if (PlaceThere >= 0)
                {
                    gegangen = true;
                    currentFeld.nichtBesetzt();
                    figur.Location = myGUI.meineSpielfelder.placeFigur(this, PlaceThere);
                    myGUI.meineSpielfelder.reDrawFigures();
                    myGUI.statusBar1.Text = "  Bereit";
                }
                else
                {
                    // With no valid target the piece is put back on its own square.
                    figur.Location = myGUI.meineSpielfelder.placeFigur(this, currentFeld.getNumber());
                }

            // Waiting for OK
            if (gegangen && PlaceThere >= 0 && PlaceThere < 100)
                Finish();

        }

        // called for the opponents move
        public void playModePlaceBlue()
        {
            // figs that are gone
            if (PlaceThere > 99)
            {
                // Opponent moves use the same PlaceThere encoding but never capture oldField or
                // call Finish.
                ShowEnemie();
            }
            else
                // normal moving
                if (PlaceThere >= 0)
                {
                    currentFeld.nichtBesetzt();
                    figur.Location = myGUI.meineSpielfelder.placeFigur(this, PlaceThere);
                    myGUI.meineSpielfelder.reDrawFigures();
                    myGUI.statusBar1.Text = "  Bereit";

                }
                else
                {
                    // No valid target: the piece stays on its current square.
                    figur.Location = myGUI.meineSpielfelder.placeFigur(this, currentFeld.getNumber());
                }
        }

        // set Location of this figure
        public void setLocation(Point here)
        {
            figur.Location = here;
        }

        // set field where figure is located
        public void setCurrentFeld(Spielfeld diesFeld)
        {
            currentFeld = diesFeld;
        }

        // is the figure same as another f. concerning team red / blue
        public bool sameTeam(Figur check)
        {
            // Compares only the team strings, so two pieces of the same colour always count as the
            // same team.
            if (check.team == team)
            {
                return true;
            }
            return false;
        }

        // is the team same as another team string
        public bool sameTeamString(string check)
        {
            if (check == team)
            {
                return true;
            }
            return false;
        }

        // show Ghost (see Konstruktor Figur)
        void ShowGhost()
        {
            // The 2 and -29 offsets match the ones used when a piece is drawn on a square.
            ghost.Location = new Point(currentFeld.getFeld().Location.X + 2, currentFeld.getFeld().Location.Y - 29);
            ghost.BringToFront();
            ghost.Show();
        }

        // hide ghost
        void HideGhost()
        {
            ghost.Hide();
        }

        /// <summary>
        /// Turns a candidate square into PlaceThere: an allowed empty square moves the piece there
        /// as a preview and stores the number, for example 34; an allowed square holding an enemy
        /// stores 134 without moving the piece; an own piece or a square that is not allowed gives
        /// -1.
        /// </summary>
        public void PlaceCheck(int placethere)
        {
            if (myGUI.meineSpielfelder.Allowed(placethere))
            {
                if(myGUI.meineSpielfelder.Besetzt(placethere))
                {
                    if (!myGUI.meineSpielfelder.getFigur(placethere).sameTeam(this))
                    {
                        PlaceThere = 100+placethere;
                    }
                    else
                    {
                        PlaceThere = -1;
                    }
                }
                else
                {
                    figur.Location = new Point(myGUI.meineSpielfelder.getFeld(placethere).Location.X + 2, myGUI.meineSpielfelder.getFeld(placethere).Location.Y - 29);
                    PlaceThere = placethere;
                }
            }
            else
            {
                PlaceThere = -1;
            }
        }

        // Bewegung mit der Maus
        public void MouseMove()
        {
            // Shifts the box 25 pixels left and 50 pixels up from the cursor while it is dragged.
            int x = Control.MousePosition.X - myGUI.meineSpielfelder.meinFeldBild.getX() - 25;
            int y = Control.MousePosition.Y - myGUI.meineSpielfelder.meinFeldBild.getY() - 50;
            figur.Location = new Point(x, y);
            figur.BringToFront();
        }

        // mouse cursor enter on a figur
        void figurMouseEnter(object sender, EventArgs e)
        {
            if (team == "red")
                figur.Cursor = Cursors.Hand;
        }

        // make figur small (for playmode and when on shelf)
        public void MakeSmall()
        {
            // Small size of 50 by 80, used on the shelf and when a piece is put back there.
            figur.Size = new Size(50, 80);
        }

        /// <summary>
        /// Restores the larger xsize by ysize size when a piece leaves the shelf.
        /// </summary>
        public void MakeNormal()
        {
            figur.Size = new Size(xsize, ysize);
        }

        /// <summary>
        /// Resolves an attack on the piece at PlaceThere minus 100, with the special pairings
        /// checked before the rank comparison: type 3 against type 11 and type 1 against type 10
        /// win, and a defender of type 0 ends the game through SpielEnde. Otherwise equal types
        /// remove both pieces, a lower type removes only the attacker, and a higher type wins; for
        /// example type 5 attacking type 7 hides the attacker and frees its square.
        /// </summary>
        void Fight()
        {
            // Marks the attacker's type as revealed, so Finish sends it with the move.
            typeseen = true;
            // winning fair
            if (type == 3 && myGUI.meineSpielfelder.getFigur(PlaceThere-100).type == 11)
                Gewonnen();
            // special case for spies (1)
            else if (type == 1 && myGUI.meineSpielfelder.getFigur(PlaceThere-100).type == 10)
                Gewonnen();
            // winning unfair :)
            else if (myGUI.meineSpielfelder.getFigur(PlaceThere-100).type == 0)
                SpielEnde();
            else
            {
                // same figs
                if (type == myGUI.meineSpielfelder.getFigur(PlaceThere-100).type)
                {
                    figur.Hide();
                    myGUI.meineSpielfelder.getFigur(PlaceThere - 100).figur.Hide();
                    currentFeld.nichtBesetzt();
                    myGUI.meineSpielfelder.getFigur(PlaceThere - 100).currentFeld.nichtBesetzt();
                }
                // being beaten
                if (type < myGUI.meineSpielfelder.getFigur(PlaceThere-100).type)
                {
                    currentFeld.nichtBesetzt();
                    figur.Hide();
                }
                // winner
                if (type > myGUI.meineSpielfelder.getFigur(PlaceThere - 100).type)
                    Gewonnen();
            }
            // check if game ended
            if (!myGUI.gameover)
            {
                // After any fight, the game is lost if no square holds a movable red piece any
                // longer.
                Boolean red = false;
                for (int i = 0; i < myGUI.meineSpielfelder.getSpielfelderanzahl(); i++)
                {
                    if (myGUI.meineSpielfelder.Besetzt(i) && myGUI.meineSpielfelder.getFigur(i).sameTeamString("red") && myGUI.meineSpielfelder.getFigur(i).movable)
                    {
                        red = true;
                    }
                }
                if (!red)
                {
                    myGUI.GameLost();
                }
            }
        }

        // returns this figure
        public Figur getThis()
        {
            return this;
        }

        // this figur won
        public void Gewonnen()
        {
			// The winner hides the defender, frees both squares and is placed on the defender's
			// square.
			myGUI.meineSpielfelder.getFigur(PlaceThere - 100).figur.Hide();
            myGUI.meineSpielfelder.getFigur(PlaceThere - 100).currentFeld.nichtBesetzt();
            currentFeld.nichtBesetzt();
            figur.Location = myGUI.meineSpielfelder.placeFigur(this, PlaceThere - 100);
        }

        // loads hiding image of figure
        public void LoadHidingImage()
        {
            // Replaces the face with the team's covered image, for example "./pictures/bh.gif" for
            // team "blue".
            figur.Image = Image.FromFile("./pictures/" + team.Substring(0, 1) + "h.gif");
            figur.Update();
        }

        // loads normal image of figure
        public void LoadNormalImage()
        {
            // Rebuilds the same type-based file name as the constructor to show the face again.
            figur.Image = Image.FromFile("./pictures/" + team.Substring(0, 1) + type.ToString() + ".gif");
            figur.Update();
        }

        // shows the enemie
        public void ShowEnemie()
        {
            // A blue attacker shows its own face; the defender is always revealed and both are
            // framed before the OK button is enabled for this piece.
            if (team == "blue")
                LoadNormalImage();
            myGUI.meineSpielfelder.getFigur(PlaceThere-100).LoadNormalImage();
            myGUI.ShowFightBorders(myGUI.meineSpielfelder.getFigur(PlaceThere - 100).getFigur().Location, getFigur().Location);
            myGUI.ButtonOKEnable(this);
        }

        // hides the enemie
        public void ShowEnemie2()
        {
            // Runs the fight for this attacker, then covers the blue attacker again or, for red,
            // covers the defender and finishes the turn.
            myGUI.HideFightBorders();
            // The enemy is taken before the fight, as a winning red piece then stands on its square
            Figur enemie = myGUI.meineSpielfelder.getFigur(PlaceThere - 100);
            Fight();
            // fight happened
            if (team == "blue")
                LoadHidingImage();
            else
            {
                enemie.LoadHidingImage();
                Finish();
            }
        }
        public int gettype()
        {
            return type;
        }
        // player lost & to player's opponent won
        public void SpielEnde()
        {
            // Only the first call while the game is running ends it; both pieces are revealed and
            // red's attack wins while blue's attack loses.
            if (!(myGUI.gameover))
            {
                myGUI.meineSpielfelder.getFigur(PlaceThere - 100).getThis().LoadNormalImage();
                LoadNormalImage();
                if (team == "red")
                    myGUI.GameWon();
                else
                    myGUI.GameLost();
            }
        }
        
        // resets figure from showing its type
        public void Reset()
        {
            // Puts the piece back off the board with its revealed flag and movement mode cleared
            // and makes it visible again.
            currentFeld = myGUI.TempFeld;
            typeseen = false;
            blockMoving = false;
            getFigur().Show();
        }

        // finished the move
        public void Finish()
        {
            // Only reports while it is this player's turn; the type is sent only if a fight
            // revealed it, so a plain move from 34 to 24 sends (34, 24, 0).
            if (myGUI.myPlayer.getDran())
            {
                int typ = 0;
                if (typeseen)
                {
                    typ = type;
                    typeseen = false;
                }
                myGUI.myPlayer.setNichtDran(oldField, currentFeld.getNumber(), typ);
            }
        }
    }
}
