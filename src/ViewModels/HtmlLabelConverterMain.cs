/*
 * Converts a string with HTML anchor tags into a FormattedString for a Label. ProcessString splits
 * the text into plain and link sections, and CreateSpan turns each section into a Span. Link spans
 * get a tap recognizer that opens the href through Launcher.TryOpenAsync, along with bold,
 * underlined text at the named FontSize. Only one-way conversion is supported, because ConvertBack
 * throws.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Telvitra.ViewModels
{
    public class HtmlLabelConverterMain : IValueConverter
    {
        /// <summary>
        /// Applied only to link spans; plain spans keep their default size.
        /// </summary>
        public NamedSize FontSize { get; set; } = NamedSize.Medium;
        /// <summary>
        /// One command is shared by all link spans, and each span's CommandParameter carries its
        /// own URL.
        /// </summary>
        private ICommand _navigationCommand = new Command<string>(url => Launcher.TryOpenAsync(url));

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var result = new FormattedString();
            var sections = ProcessString((string)value);

            foreach (var section in sections)
            {
                result.Spans.Add(CreateSpan(section));
            }

            return result;
        }

        private Span CreateSpan(StringSection section)
        {
            var span = new Span { Text = section.Text };

            // A section whose href could not be extracted has an empty Link and renders as plain
            // text.
            if (!string.IsNullOrEmpty(section.Link))
            {
                span.GestureRecognizers.Add(new TapGestureRecognizer { Command = _navigationCommand, CommandParameter = section.Link });
                span.FontSize = Device.GetNamedSize(FontSize, typeof(Label));
                span.FontAttributes = FontAttributes.Bold;
                span.TextDecorations = TextDecorations.Underline;
            }

            return span;
        }

        public IList<StringSection> ProcessString(string rawText)
        {
            // The lazy pattern in Singleline mode finds each <a ...>...</a> pair, even across line
            // breaks, and ends each match at the first closing tag.
            MatchCollection matches = Regex.Matches(rawText, "(<a.*?>.*?</a>)", RegexOptions.Singleline);

            List<StringSection> sections = new List<StringSection>();
            int lastIndex = 0;

            foreach (Match match in matches)
            {
                // Adds the plain text between the previous link, or the start, and this one;
                // adjacent links produce no empty section between them.
                if (lastIndex != match.Index)
                {
                    try
                    {
                        sections.Add(new StringSection { Text = rawText.Substring(lastIndex, match.Index - lastIndex) });
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                    }
                }

                // Example: for ab<a href="x">c</a>d the match starts at 2 with length 17, giving
                // sections ab and link c, and lastIndex 19 leaves d for the tail.
                lastIndex = match.Index + match.Length;

                StringSection linkSection = new StringSection
                {
                    Link = Regex.Match(match.Value, @"(?<=href\=\"")[\S]+(?=\"")").Value,
                    Text = Regex.Replace(match.Value, "<.*?>", string.Empty)
                };

                sections.Add(linkSection);
            }

            try
            {
                // The tail is added even when empty, so text ending in a link adds a final empty
                // section.
                sections.Add(new StringSection { Text = rawText.Substring(lastIndex) });
            }
            catch (ArgumentOutOfRangeException)
            {
            }

            return sections;
        }

        public class StringSection
        {
            public string Text { get; set; }
            public string Link { get; set; }
        }


        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
