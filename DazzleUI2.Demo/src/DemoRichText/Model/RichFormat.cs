/*
 * Defines the editor's toolbar formats and a factory that binds one of them to an IRichFormat.
 * SetFormat works on the RichTextBox's current selection: bold toggles through the editing command
 * and font size is read from the box's Tag. Font, colour and picture choices open a dialog and
 * change nothing when the user cancels.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DemoRichText.Model
{
    /// <summary>编辑器工具栏按钮的格式，名称与按钮的 Tag 相同</summary>
    public enum BTNType
    {
        Bold, FontSize, Font, BackgroundColor, ForeColor, StrikeLine, Pic
    }

    /// <summary>字号下拉框的一项，FontID 为字号</summary>
    public class FontSize
    {
        public double FontID { get; set; }
    }

    public interface IRichFormat
    {
        /// <summary>对编辑器的选中内容（插图片时为光标处）应用格式</summary>
        void SetFormat(RichTextBox rtb);
    }

    public static class RichFormatFactory
    {
        public static IRichFormat CreateRichFormat(BTNType type)
        {
            // Each call returns a new instance that holds only the type, so nothing carries over
            // between calls.
            return new RichFormat(type);
        }

        private class RichFormat : IRichFormat
        {
            private readonly BTNType _type;

            public RichFormat(BTNType type)
            {
                _type = type;
            }

            public void SetFormat(RichTextBox rtb)
            {
                TextSelection sel = rtb.Selection;
                switch (_type)
                {
                    case BTNType.Bold:
                        // ToggleBold works on the box's own selection, so sel is not used for this
                        // case.
                        EditingCommands.ToggleBold.Execute(null, rtb);
                        break;
                    case BTNType.FontSize:
                        // 字号由字号下拉框放在 Tag 中
                        sel.ApplyPropertyValue(TextElement.FontSizeProperty, Convert.ToDouble(rtb.Tag));
                        break;
                    case BTNType.Font:
                        using (var dialog = new System.Windows.Forms.FontDialog())
                        {
                            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                            {
                                // Only the family name carries over, so bold or italic picked in
                                // the dialog is not applied; the size conversion turns 12 pt into
                                // 16 units.
                                sel.ApplyPropertyValue(TextElement.FontFamilyProperty, new FontFamily(dialog.Font.Name));
                                // 磅换算为 WPF 的 1/96 英寸
                                sel.ApplyPropertyValue(TextElement.FontSizeProperty, dialog.Font.SizeInPoints * 96 / 72);
                            }
                        }
                        break;
                    case BTNType.BackgroundColor:
                    case BTNType.ForeColor:
                        using (var dialog = new System.Windows.Forms.ColorDialog())
                        {
                            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                            {
                                var c = dialog.Color;
                                // Both colour buttons share this path, with _type choosing
                                // foreground or background; the dialog's alpha is kept in the
                                // brush.
                                sel.ApplyPropertyValue(_type == BTNType.ForeColor ? TextElement.ForegroundProperty : TextElement.BackgroundProperty,
                                    new SolidColorBrush(Color.FromArgb(c.A, c.R, c.G, c.B)));
                            }
                        }
                        break;
                    case BTNType.StrikeLine:
                        // For a selection with mixed decorations GetPropertyValue returns
                        // DependencyProperty.UnsetValue, the as-cast gives null, and strikethrough
                        // is applied.
                        TextDecorationCollection tdc = sel.GetPropertyValue(Inline.TextDecorationsProperty) as TextDecorationCollection;
                        // Any existing decoration, whether strikethrough or another, is cleared; a
                        // selection with no decoration gets strikethrough.
                        sel.ApplyPropertyValue(Inline.TextDecorationsProperty, tdc != null && tdc.Count > 0 ? new TextDecorationCollection() : TextDecorations.Strikethrough);
                        break;
                    case BTNType.Pic:
                        var open = new Microsoft.Win32.OpenFileDialog() { Filter = "Image files|*.png;*.jpg;*.jpeg;*.bmp;*.gif" };
                        if (open.ShowDialog() == true)
                        {
                            // This InlineUIContainer constructor inserts itself at the caret, so
                            // no Add call is needed; Stretch.None shows the picture at its natural
                            // size.
                            new InlineUIContainer(new System.Windows.Controls.Image() { Source = new BitmapImage(new Uri(open.FileName)), Stretch = Stretch.None }, rtb.CaretPosition);
                        }
                        break;
                }
            }
        }
    }
}
