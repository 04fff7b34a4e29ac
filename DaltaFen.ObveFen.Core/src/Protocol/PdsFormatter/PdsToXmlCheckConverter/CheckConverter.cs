/*
 * Converts a list of PDS print commands into XML check text made of line and feed elements.
 * ConvertToXmlCheck runs three steps in order. GetElements turns the commands into one element per
 * text run or line feed, using the alignment and font size set by earlier commands;
 * FindGroupElements merges neighbouring feeds and pairs a left-aligned text with a following
 * right-aligned one; ToXmlCheck joins each element's XML. Alignment and font size are fields, so
 * they carry over between conversions on the same instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace DaltaFen.ObveFen.Core.Protocol.PdsFormatter.PdsToXmlCheckConverter
{
    public class CheckConverter
    {
        private List<CheckElement> elementList;
        /// <summary>
        /// Read whenever text is split into elements; it starts as Alignments.Center and is not
        /// reset between conversions.
        /// </summary>
        private string currentAlignment;
        private string currentFontSize;

        /// <summary>
        /// Result of the last FindGroupElements call; ToXmlCheck reads it, so it stays null until a
        /// conversion has run.
        /// </summary>
        private List<CheckElement> groupElementList;

        private IDictionary<PdsCommandCode, string> alignmentMap =
            new Dictionary<PdsCommandCode, string>()
                {
                    {PdsCommandCode.AlignCenter, Alignments.Center},
                    {PdsCommandCode.AlignLeft, Alignments.Left},
                    {PdsCommandCode.AlignRight, Alignments.Right}
                };
        
        /// <summary>
        /// Инициализирует конвертор в формат xml чека, с выравниванием по умолчаню Alignments.Center
        /// и с размером шрифта, заданным по умолчаню FontIdValues.Medium
        /// </summary>
        public CheckConverter()
        {
            currentAlignment = Alignments.Center;
            currentFontSize = FontIdValues.Medium;
        }

        /// <summary>
        /// Uses a manual index because some cases also consume the command after the current one;
        /// every case advances i at least once, so the loop always ends.
        /// </summary>
        private List<CheckElement> GetElements(List<PdsFormatter.Commands.PdsCommand> commandList)
        {
            elementList = new List<CheckElement>();

            var i = 0;
            while (i < commandList.Count)
            {
                var code = (PdsCommandCode) commandList[i].GetCommandCode();

                switch (code)
                {
                    case PdsCommandCode.Feed:
                        elementList.Add(new FeedElement());
                        i++;
                        break;
                    // Contrast and line spacing have no counterpart in the XML check and are
                    // skipped.
                    case PdsCommandCode.Contrast:
                        i++;
                        break;
                    case PdsCommandCode.SetLineSpace:
                        i++;
                        break;
                    case PdsCommandCode.SetFontIdNumber:
                        // The font size applies to all later text. A following alignment,
                        // optionally followed by a text, or a following text is handled here; any
                        // other next command is left for the next pass, and a font command at the
                        // end of the list stops here.
                        currentFontSize = GetFontSize(commandList[i]);
                        i++;
                        if (i == commandList.Count) break;
                        var codeFont = (PdsCommandCode) commandList[i].GetCommandCode();
                        if (codeFont == PdsCommandCode.AlignCenter
                            || codeFont == PdsCommandCode.AlignLeft
                            || codeFont == PdsCommandCode.AlignRight
                            || codeFont == PdsCommandCode.Text)
                        {
                            if (codeFont == PdsCommandCode.Text)
                            {
                                var pdsElements = GetElementList(commandList[i].GetCommandData());
                                elementList.AddRange(pdsElements);
                                i++;
                            }
                            else
                            {
                                currentAlignment = alignmentMap[codeFont];
                                i++;
                                if (i < commandList.Count && commandList[i].GetCommandCode() == (int) PdsCommandCode.Text)
                                {
                                    var pdsElements = GetElementList(commandList[i].GetCommandData());
                                    elementList.AddRange(pdsElements);
                                    i++;
                                }
                            }
                        }
                        break;
                    
                    case PdsCommandCode.AlignLeft:
                    case PdsCommandCode.AlignCenter:
                    case PdsCommandCode.AlignRight:
                        // The alignment applies to all later text, and a text command right after
                        // it is consumed at once.
                        currentAlignment = alignmentMap[code];
                        i++;
                        if (i < commandList.Count && commandList[i].GetCommandCode() == (int)PdsCommandCode.Text)
                        {
                            var pdsElements = GetElementList(commandList[i].GetCommandData());
                            elementList.AddRange(pdsElements);
                            i++;
                        }
                        break;
                    case PdsCommandCode.Text:
                        var commandTextElements = GetElementList(commandList[i].GetCommandData());
                        elementList.AddRange(commandTextElements);
                        i++;
                        break;
                    // Any other code, such as cut, tail, indentation or font table edits, produces
                    // no element.
                    default:
                        i++;
                        break;
                }
            }
            return elementList;
        }

        /// <summary>
        /// Three feeds in a row become one FeedElement that prints &lt;feed&gt;3&lt;/feed&gt;. A
        /// right-aligned text directly after a left-aligned one becomes that line's second column,
        /// as with "Total" followed by "100.00". The merge clears both alignment flags, so a third
        /// text starts a new line. The grouped list holds the input TextElements themselves, so
        /// merging changes them.
        /// </summary>
        private List<CheckElement> FindGroupElements(List<CheckElement> elements)
        {
            groupElementList = new List<CheckElement>();
            for (int i = 0; i < elements.Count; i++)
            {
                if (elements[i] is FeedElement)
                {
                    if (groupElementList.Count > 0 && groupElementList.Last() is FeedElement)
                    {
                        (groupElementList.Last() as FeedElement).IncrementFeedLine();
                    }
                    else
                    {
                        groupElementList.Add(new FeedElement());
                    }
                }

                if (elements[i] is TextElement)
                {
                    if (groupElementList.Count > 0 && groupElementList.Last() is TextElement)
                    {
                        // Only a left-then-right pair merges; right then left, or any pair with a
                        // centred text, stays as separate lines.
                        if ((elements[i] as TextElement).IsRightAlignment
                            && (groupElementList.Last() as TextElement).IsLeftAlignment)
                        {
                            (groupElementList.Last() as TextElement).AddCollumn(
                                (elements[i] as TextElement).Text,
                                (elements[i] as TextElement).FontSize);
                        }
                        else
                        {
                            groupElementList.Add(elements[i]);
                        }
                    }
                    else
                    {
                        groupElementList.Add(elements[i]);
                    }
                }
            }
            return groupElementList;
        }

        /// <summary>
        /// Needs a prior FindGroupElements run, normally through ConvertToXmlCheck; before that the
        /// list is null and the foreach throws. The output has no root element, only the elements
        /// one after another, each ending with a newline.
        /// </summary>
        public string ToXmlCheck()
        {
            string checkText = "";
            foreach (var checkElement in groupElementList)
            {
                checkText += checkElement.ToXmlString();
            }
            return checkText;
        }

        /// <summary>
        /// Splits one text command's data at line-feed bytes (0x0a): each line feed becomes a
        /// FeedElement, and each run between them becomes a TextElement with the current alignment
        /// and font size. For "AB", LF, "C" the result is text "AB", a feed, then text "C"; a
        /// trailing line feed adds a final feed.
        /// </summary>
        private List<CheckElement> GetElementList(byte[] commandData)
        {
            var elements = new List<CheckElement>();
            var i = 0;
            while (i < commandData.Length)
            {
                if (commandData[i] == 0x0a)
                {
                    elements.Add(new FeedElement());
                    i++;
                }
                else
                {
                    // Searches from i for the next line feed; if there is none, the run extends to
                    // the end of the data.
                    var indexEOL = commandData.ToList().FindIndex(i, x => x == 0x0a);
                    if (indexEOL == -1)
                    {
                        indexEOL = commandData.Length; 
                    }
                    var subCommandData = new byte[indexEOL - i];
                    Array.Copy(commandData, i, subCommandData, 0, subCommandData.Length);

                    // Decoded as Windows-1251, the same page PrintTextCommand uses; other control
                    // bytes, such as carriage returns, stay in the text.
                    var elementString = Encoding.GetEncoding(1251).GetString(subCommandData);
                    elements.Add(new TextElement(elementString, currentAlignment, currentFontSize));
                    i += subCommandData.Length;
                }
            }
            return elements;
        }

        /// <summary>
        /// Chooses a size by substring match: an id containing the Big marker gives Big even if it
        /// also contains the Small marker, and an id with neither gives Medium.
        /// </summary>
        private string GetFontSize(PdsFormatter.Commands.PdsCommand command)
        {
            if (command.GetCommandCode() != (int)PdsCommandCode.SetFontIdNumber)
            {
                throw new ArgumentException("Pds команда должна быть SetFontIdNumberCommand");
            }
            
            // The command must be a SetFontIdCommand object, not a plain PdsCommand with that
            // code; otherwise the as cast yields null and this line throws.
            var fontId = (command as PdsFormatter.Commands.SetFontIdCommand).GetFontId();

            if ( fontId.Contains(FontIdTypes.Big)) return FontIdValues.Big;

            if (fontId.Contains(FontIdTypes.Small)) return FontIdValues.Small;

            return FontIdValues.Medium;
        }

        /// <summary>
        /// Fills elementList and groupElementList on this instance and returns the joined XML of
        /// the grouped elements.
        /// </summary>
        public string ConvertToXmlCheck(List<PdsFormatter.Commands.PdsCommand> commandList)
        {
            var pdsElementCheck = GetElements(commandList);
            FindGroupElements(pdsElementCheck);
            return ToXmlCheck();
        }
    }
}
