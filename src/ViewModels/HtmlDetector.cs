/*
 * Turns bare web addresses in a string into HTML anchor tags by matching them with a URL regular
 * expression and replacing each match in the text.
 */
using System;
using System.Text.RegularExpressions;
namespace Telvitra.ViewModels
{
    public class HtmlDetector
    {
        public static string FormatURL(string input)
        {
            String output = input;
            // An empty input is returned as is; a null input throws on Length.
            if (input.Length > 0)
            {
                String expression = @"(?:(?:https?|ftp):\/\/|\b(?:[a-z\d]+\.))(?:(?:[^\s()<>]+|\((?:[^\s()<>]+|(?:\([^\s()<>]+\)))?\))+(?:\((?:[^\s()<>]+|(?:\(?:[^\s()<>]+\)))?\)|[^\s`!()\[\]{};:'"".,<>?«»“”‘’]))?";

                // The pattern accepts either an http, https or ftp scheme or a leading word
                // followed by a dot, so a domain-like word without a scheme also matches.
                if (Regex.Matches(input, expression).Count != 0)
                {
                    foreach (var url in Regex.Matches(input, expression))
                    {
                        String uri = url.ToString();
                        if (uri.StartsWith("http"))
                        {
                            output = output.Replace(uri, "<a href=\"" + uri + "\">" + uri + "</a>");
                        }
                        else
                        {
                            output = output.Replace(uri, "<a href=\"" + "http://" + uri + "\">" + uri + "</a>");
                        }
                    }
                }
            }
            return output;
        }
    }
}
