// Stand-in for ComponentFactory.Krypton.Toolkit's KryptonButton: a plain WinForms button that
// shows the palette's back image and the button's text.
using System.Drawing;
using System.Windows.Forms;

namespace ComponentFactory.Krypton.Toolkit
{
    public enum PaletteImageStyle { Inherit, Stretch, TileFlipXY }

    public class KryptonButton : Button
    {
        public KryptonButton()
        {
            StateCommon = new PaletteTripleRedirect(this);
            Values = new ButtonValues(this);
        }

        public PaletteTripleRedirect StateCommon { get; }
        public ButtonValues Values { get; }
    }

    public class PaletteTripleRedirect
    {
        internal PaletteTripleRedirect(Button button) { Back = new PaletteBack(button); }
        public PaletteBack Back { get; }
    }

    public class PaletteBack
    {
        private readonly Button _button;
        internal PaletteBack(Button button) { _button = button; }

        public Image Image
        {
            get => _button.BackgroundImage;
            set => _button.BackgroundImage = value;
        }

        public PaletteImageStyle ImageStyle
        {
            get => _button.BackgroundImageLayout == ImageLayout.Stretch ? PaletteImageStyle.Stretch : PaletteImageStyle.TileFlipXY;
            // Inherit and TileFlipXY both become plain WinForms tiling here, without the mirrored
            // tiles Krypton draws for TileFlipXY.
            set => _button.BackgroundImageLayout = value == PaletteImageStyle.Stretch ? ImageLayout.Stretch : ImageLayout.Tile;
        }
    }

    public class ButtonValues
    {
        private readonly Button _button;
        internal ButtonValues(Button button) { _button = button; }

        public string Text
        {
            get => _button.Text;
            set => _button.Text = value;
        }
    }
}
