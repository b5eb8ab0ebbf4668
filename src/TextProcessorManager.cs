/*
 * Turns lightly marked-up text into formatted text one line at a time. Each trimmed line is
 * wrapped in one of three templates by replacing $text, and the lines are joined again with
 * newlines.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Text.RegularExpressions;

public class TextProcessorManager : Singleton<TextProcessorManager>
{
    private readonly Regex _headerRegex = new Regex(@"==(.+?)==");
    /// <summary>
    /// Header lines are tested first because this pattern also matches double-equals lines: on
    /// "==Title==" it would capture "=Title".
    /// </summary>
    private readonly Regex _subHeaderRegex = new Regex(@"=(.+?)=");

    public string ProcessText(string _input, string _headerTemplate, string _subHeaderTemplate, string _normalTemplate)
    {
        List<string> lines = new List<string>();

        foreach (var _line in _input.Split('\n'))
        {
            var line = _line.Trim();
 
            // A blank or whitespace-only line stays an empty line with no template, so the line
            // count is kept.
            if (string.IsNullOrEmpty(line))
            {
                lines.Add("");
            }
            else if (_headerRegex.IsMatch(line))
            {
                var text = _headerRegex.Match(line).Groups[1].Value.Trim();
                lines.Add(_headerTemplate.Replace("$text", text));
            }
            else if (_subHeaderRegex.IsMatch(line))
            {
                var text = _subHeaderRegex.Match(line).Groups[1].Value.Trim();
                lines.Add(_subHeaderTemplate.Replace("$text", text));
            }
            else
            {
                lines.Add(_normalTemplate.Replace("$text", line));
            }
        }

        return string.Join("\n", lines.ToArray());
    }
}
