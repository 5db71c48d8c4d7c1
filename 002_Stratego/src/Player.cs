/*
 * Abstract player base that stores the given Stratego instance for subclasses implementing
 * makeTurn.
 */
namespace Stratego
{
    public abstract class Player
    {
        protected Stratego myGUI;

        /// <summary>
        /// Subclasses define how a move from oldFeld to neuFeld is carried out.
        /// </summary>
        public abstract void makeTurn(int oldFeld, int neuFeld, int type);

        public Player(Stratego GUI)
        {
            this.myGUI = GUI;
        }
    }
}
