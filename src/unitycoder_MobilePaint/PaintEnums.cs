/*
 * Chooses between a custom brush and the eraser, and how erasing works.
 */
namespace unitycoder_MobilePaint {
    public enum DrawMode {
        CustomBrush = 0,
        Eraser = 1,
    }

    public enum EraserMode {
        Default = 0,
        BackgroundColor = 1,
    }
}
