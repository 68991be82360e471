using System.Windows.Forms;

namespace ComponentsLib.DesignUserControls
{
    /// <summary>
    /// Gives the editor control for one line type of a non-fiscal printout, or null when the
    /// printout has no such line.
    /// </summary>
    static class LineFactory
    {
        public static UserControl Get(int printoutID, int lineID)
        {
            if (printoutID != 200)
                return null;
            switch (lineID)
            {
                case 0:
                case 3:
                case 248:
                case 249:
                case 250:
                case 251:
                case 252:
                case 255:
                    return new PrintoutLineUC(lineID);
                default:
                    return null;
            }
        }
    }
}
