// Stand-in for the ModernUI library, written from the program's calls.
using System;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace FirstFloor.ModernUI.Windows.Controls
{
    /// <summary>
    /// A TextBlock showing BBCode ([b], [i], [u], [color=#rrggbb], [url=target]) as one Span of formatted runs.
    /// </summary>
    public class BBCodeBlock : TextBlock
    {
        public static readonly DependencyProperty BBCodeProperty = DependencyProperty.Register(nameof(BBCode),
            typeof(string), typeof(BBCodeBlock), new PropertyMetadata((o, e) => ((BBCodeBlock)o).Render((string)e.NewValue)));

        private static readonly Regex BBTag = new Regex(@"\[(/?)(b|i|u|color|url)(?:=([^\]]*))?\]", RegexOptions.IgnoreCase);

        public string BBCode
        {
            get { return (string)GetValue(BBCodeProperty); }
            set { SetValue(BBCodeProperty, value); }
        }

        private void Render(string bbCode)
        {
            Inlines.Clear();
            if (string.IsNullOrEmpty(bbCode))
            {
                return;
            }

            var span = new Span();
            int bold = 0, italic = 0, underline = 0, position = 0;
            var colors = new System.Collections.Generic.Stack<Brush>();
            Hyperlink link = null;
            Action<string> addRun = text =>
            {
                if (text.Length == 0)
                {
                    return;
                }
                var run = new Run(text);
                if (bold > 0) run.FontWeight = FontWeights.Bold;
                if (italic > 0) run.FontStyle = FontStyles.Italic;
                if (underline > 0) run.TextDecorations = System.Windows.TextDecorations.Underline;
                if (colors.Count > 0) run.Foreground = colors.Peek();
                (link != null ? link.Inlines : span.Inlines).Add(run);
            };

            foreach (Match tag in BBTag.Matches(bbCode))
            {
                addRun(bbCode.Substring(position, tag.Index - position));
                position = tag.Index + tag.Length;
                int step = tag.Groups[1].Length > 0 ? -1 : 1;
                switch (tag.Groups[2].Value.ToLowerInvariant())
                {
                    case "b":
                        bold += step;
                        break;
                    case "i":
                        italic += step;
                        break;
                    case "u":
                        underline += step;
                        break;
                    case "color":
                        if (step > 0)
                            colors.Push((Brush)new BrushConverter().ConvertFromString(tag.Groups[3].Value));
                        else if (colors.Count > 0)
                            colors.Pop();
                        break;
                    default:
                        link = step > 0 ? new Hyperlink { NavigateUri = new Uri(tag.Groups[3].Value, UriKind.RelativeOrAbsolute) } : null;
                        if (link != null)
                        {
                            link.RequestNavigate += (s, e) => Process.Start(e.Uri.ToString());
                            span.Inlines.Add(link);
                        }
                        break;
                }
            }
            addRun(bbCode.Substring(position));
            Inlines.Add(span);
        }
    }
}
