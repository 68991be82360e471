/*
 * A panel that skips painting its own background and adds a bit to its extended window style when
 * created.
 */
using System.Windows.Forms;

namespace ComponentsLib.DesignUserControls
{
  internal class TransparentPanel : Panel
  {
    public TransparentPanel()
      :base()
    {
    }

    protected override CreateParams CreateParams
    {
      get
      {
        CreateParams cp = base.CreateParams;
        cp.ExStyle |= 0x20;
        return cp;
      }
    }

    protected override void OnPaintBackground(PaintEventArgs e) {}
  }
}
