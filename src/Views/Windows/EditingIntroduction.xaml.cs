/*
 * Lets the user write rich text in a RichTextBox and hands it to listeners as both HTML and RTF.
 * The toolbar handlers store the chosen size, weight, style and underline in fields and apply them
 * to the current selection. RtbIntroduction_TextChanged then stamps those same fields onto each
 * newly added run, so the fields act as the pending format. Pictures are uploaded first and then
 * inserted at the caret, and their paths are kept in imgDic so the HTML export can restore their
 * casing. Confirming saves the whole document to RTF, converts it through XAML to HTML, and raises
 * Introduction with both; the window stays open.
 */
namespace MeetingBar.Views.Windows
{
    using System;
    using System.Collections.Generic;
    using System.Net.WebSockets;
    using System.Runtime.CompilerServices;
    using System.Timers;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using MeetingBar.Models.MeetingModels;
    using MeetingBar.Universals;
    using MeetingBar.ViewModels.MeetingViewModels;

    /// <summary>
    /// EditingIntroduction.xaml 的交互逻辑
    /// </summary>
    public partial class EditingIntroduction : Window
    {
        /// <summary>
        /// Shown in the size combo box; each entry must be a number followed by "px", because
        /// CbFontSize_SelectionChanged strips that suffix and parses the rest.
        /// </summary>
        private List<string> fontSizes = new List<string>() { "9px","10px","11px","12px", "14px", "16px", "18px", "20px", "22px", "24px", "28px", "32px" };
        private List<string> fontColors = new List<string>();
        /// <summary>
        /// Size given to newly typed text; it starts at 16, which agrees with index 5 ("16px")
        /// selected on load.
        /// </summary>
        private double fontsize = 16;
        private Brush fontBrush = Brushes.Black;
        private FontWeight fontWeight = FontWeights.Normal;
        private FontStyle fontStyle = FontStyles.Normal;
        /// <summary>
        /// Null stands for no underline; it is passed as is to ApplyPropertyValue by the underline
        /// handlers and by RtbIntroduction_TextChanged.
        /// </summary>
        private TextDecorationCollection underLine = null;
        /// <summary>
        /// Key and value are both the uploaded file's path, kept to restore its casing wherever a
        /// lowercased copy of it appears in the HTML. Adding the same path twice throws
        /// ArgumentException.
        /// </summary>
        private Dictionary<string, string> imgDic = new Dictionary<string, string>();

        /// <summary>
        /// Raised by BtnConfirm_Click with the document as HTML and RTF; if no handler is attached,
        /// nothing is sent.
        /// </summary>
        public event EventHandler<IntroductionArgs> Introduction;

        public EditingIntroduction()
        {
            this.InitializeComponent();
            this.Loaded += EditingIntroduction_Loaded;
        }

        private void EditingIntroduction_Loaded(object sender, RoutedEventArgs e)
        {
            var ws = new CustomControls.WinState();
            ws.Window = this;
            ws.IsExit = false;
            ws.CanResize = false;
            gridState.Children.Add(ws);
            cbFontSize.ItemsSource = fontSizes;
            // Index 5 is "16px", the same size as the initial fontsize field.
            cbFontSize.SelectedIndex = 5;
        }

        /// <summary>
        /// Each toggle handler records the new value for text typed later and also applies it at
        /// once to the current selection.
        /// </summary>
        private void CbBold_Checked(object sender, RoutedEventArgs e)
        {
            fontWeight = FontWeights.Bold;
            rtbIntroduction.Selection.ApplyPropertyValue(TextElement.FontWeightProperty, fontWeight);
        }
        private void CbBold_Unchecked(object sender, RoutedEventArgs e)
        {
            fontWeight = FontWeights.Normal;
            rtbIntroduction.Selection.ApplyPropertyValue(TextElement.FontWeightProperty, fontWeight);
        }
        private void CbItalic_Checked(object sender, RoutedEventArgs e)
        {
            fontStyle = FontStyles.Italic;
            rtbIntroduction.Selection.ApplyPropertyValue(TextElement.FontStyleProperty, fontStyle);
        }
        private void CbItalic_Unchecked(object sender, RoutedEventArgs e)
        {
            fontStyle = FontStyles.Normal;
            rtbIntroduction.Selection.ApplyPropertyValue(TextElement.FontStyleProperty, fontStyle);
        }
        private void CbUnderline_Checked(object sender, RoutedEventArgs e)
        {
            underLine = TextDecorations.Underline;
            rtbIntroduction.Selection.ApplyPropertyValue(Inline.TextDecorationsProperty, underLine);
        }
        private void CbUnderline_Unchecked(object sender, RoutedEventArgs e)
        {
            underLine = null;
            rtbIntroduction.Selection.ApplyPropertyValue(Inline.TextDecorationsProperty, underLine);
        }
        private void CbFontSize_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedValue is one of the fontSizes strings; for example "22px" becomes "22" and
            // then 22.0.
            fontsize = Convert.ToDouble((cbFontSize.SelectedValue.ToString()).Replace("px",""));
            rtbIntroduction.Selection.ApplyPropertyValue(TextElement.FontSizeProperty, fontsize);
        }
        private void BtnAddImg_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
            openFileDialog.Filter = "选择图片 (*.png,*.bmp,*.jpg)|*.png;*.bmp;*.jpg";
            openFileDialog.Title = "插入图片";
            openFileDialog.Multiselect = false;
            // The upload runs only when the dialog is confirmed; cancelling leaves the document
            // unchanged.
            if (openFileDialog.ShowDialog() == true)
            {
                // The picture is inserted only when the upload callback runs, and it uses the path
                // that callback reports in file.FilePath rather than the local file name; that
                // path is also recorded in imgDic for ConvertDocumentToHtml.
                Universals.UploadDownload.UploadFileAsync(openFileDialog.FileName, ModeType.normal, (file) =>
                {
                    Image image = new Image();
                    image.IsEnabled = true;
                    image.Stretch = Stretch.Fill;
                    BitmapImage bitmapImage = new BitmapImage();
                    bitmapImage.BeginInit();
                    bitmapImage.UriSource = new Uri(file.FilePath, UriKind.RelativeOrAbsolute);
                    bitmapImage.EndInit();
                    image.Source = bitmapImage;
                    // The InlineUIContainer constructor that takes a TextPointer places the image
                    // in the document at the start of the selection, so no further reference to
                    // the container is needed.
                    InlineUIContainer container = new InlineUIContainer(image, rtbIntroduction.Selection.Start);
                    imgDic.Add(file.FilePath, file.FilePath);
                });
            }
        }
        /// <summary>
        /// Serializes the FlowDocument to XAML, converts that to HTML, then puts back the original
        /// casing of each uploaded image path.
        /// </summary>
        private string ConvertDocumentToHtml()
        {
            //这里是把RichTextBox里的格式转成符合Xaml语法的字符串，用到System.Windows.Markup.XamlWriter类
            string xamlText = System.Windows.Markup.XamlWriter.Save(rtbIntroduction.Document);
            // HtmlConverter writes its tags and styles in lowercase; the user's text and the image
            // paths keep their case.
            string htmlText = HtmlConverter.ConvertXamlToHtml(xamlText,false);

            if (imgDic != null && imgDic.Count > 0)
            {
                foreach (var itm in imgDic)
                {
                    // Example: "pics/a.png" is put back as "Pics/A.PNG". Any other text equal to
                    // the lowered path is replaced too.
                    htmlText = htmlText.Replace(itm.Key.ToLower(), itm.Value);
                }
            }
     
            return htmlText;
        }
        private void BtnConfirm_Click(object sender, RoutedEventArgs e)
        {
            var rtf = string.Empty;
            // Covers the whole document from start to end, not only the selection.
            var range = new TextRange(rtbIntroduction.Document.ContentStart,rtbIntroduction.Document.ContentEnd);
            using (var ms = new System.IO.MemoryStream())
            {
                range.Save(ms, DataFormats.Rtf);
                // Save leaves the stream positioned at its end, so it is rewound first; without
                // this, ReadToEnd would return an empty string.
                ms.Seek(0, System.IO.SeekOrigin.Begin);
                var sr = new System.IO.StreamReader(ms);
                rtf = sr.ReadToEnd();
            }
            // The HTML is built at the moment of the click, so it includes every edit made up to
            // then.
            Introduction?.Invoke(this, new IntroductionArgs() { HtmlData = ConvertDocumentToHtml(), Rtf = rtf });
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws InvalidOperationException when the left button is not down, so that
            // error is swallowed.
            try
            {
                // 设置此窗口可以通过鼠标左键拖动
                DragMove();
            }
            catch { }
        }

        /// <summary>
        /// Gives each newly added piece of text the pending format held in the fields, so typing
        /// after a toolbar change uses that format even when nothing was selected.
        /// </summary>
        private void RtbIntroduction_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                foreach (TextChange textChange in e.Changes)
                {
                    //不是添加操作
                    if (textChange.AddedLength <= 0)
                        continue;

                    // Offset counts symbols from ContentStart, so both pointers are rebuilt from
                    // there; any failure in this loop is swallowed by the empty catch, and the
                    // text keeps the format it already had.
                    TextPointer startPointer = rtbIntroduction.Document.ContentStart.GetPositionAtOffset(textChange.Offset, LogicalDirection.Forward);
                    TextPointer endPointer = startPointer.GetPositionAtOffset(textChange.AddedLength, LogicalDirection.Forward);
                    TextRange textRange = new TextRange(startPointer, endPointer);
                    textRange.ApplyPropertyValue(TextElement.FontSizeProperty, fontsize);
                    textRange.ApplyPropertyValue(TextElement.FontWeightProperty, fontWeight);
                    textRange.ApplyPropertyValue(TextElement.FontStyleProperty, fontStyle);
                    textRange.ApplyPropertyValue(Inline.TextDecorationsProperty, underLine);
                }
            }
            catch { }
        }

        private void RtbIntroduction_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (IsChinese(e.Text, false))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// With match true, every character must be in the range; with false, one such character is
        /// enough. An empty string returns false in both modes.
        /// </summary>
        private bool IsChinese(string text, bool match)
        {
            string pattern;
            if (match)
                pattern = "^[\\u4e00-\\u9fa5]+$";
            else
                pattern = "[\\u4e00-\\u9fa5]";
            if (System.Text.RegularExpressions.Regex.IsMatch(text, pattern))
                return true;
            else
                return false;
        }

    }

    /// <summary>
    /// Event payload: HtmlData comes from ConvertDocumentToHtml, and Rtf is the whole document
    /// saved as RTF.
    /// </summary>
    public class IntroductionArgs : EventArgs
    {
        public string HtmlData
        {
            get;set;
        }
        public string Rtf
        {
            get; set;
        }
    }
}
