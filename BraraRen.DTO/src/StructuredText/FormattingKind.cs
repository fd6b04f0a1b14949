/*
 * Text formatting kinds, including a combined bold-italic and an icon.
 */
namespace BraraRen.DTO.StructuredText {
    public enum FormattingKind {
        Normal,
        Bold,
        Italic,
        BoldItalic,
        Icon
    }
}
