/*
 * One printed line, with one column or two after a merge, rendered as a line element that carries
 * the first column's font size. The left and right flags tell FindGroupElements whether the line
 * can still take a second column.
 */
using System;
using System.Collections.Generic;

namespace DaltaFen.ObveFen.Core.Protocol.PdsFormatter.PdsToXmlCheckConverter
{
    public class TextElement : CheckElement
    {
        private readonly string fontSize;
        private List<CollumnElement> collumns;

        public TextElement(string elementString, string alignment, string fontSize)
        {
            this.fontSize = fontSize;

            collumns = new List<CollumnElement>();

            // The first column keeps the alignment given here, centre included.
            collumns.Add(new CollumnElement(alignment, elementString, this.fontSize));
            if (alignment == Alignments.Left)
            {
                IsLeftAlignment = true;
                IsRightAlignment = false;
            }
            else if (alignment == Alignments.Right)
            {
                IsLeftAlignment = false;
                IsRightAlignment = true;
            }
            else
            {
                IsLeftAlignment = false;
                IsRightAlignment = false;
            }
        }

        public bool IsRightAlignment { get; private set; }

        public bool IsLeftAlignment { get; private set; }

        public string Text
        {
            get
            {
                // Valid only while the line has one column; after AddCollumn this throws, and
                // FindGroupElements reads it only from elements that have not been merged.
                if (collumns.Count == 1)
                    return collumns[0].Text;
                throw new ApplicationException("Нарушена структура данных класса TextElement");
            }
        }

        /// <summary>
        /// Allowed once. The new column goes on the side opposite the first, to the right of a left
        /// column and to the left otherwise. Both flags are then cleared so no further merge is
        /// tried, and a third column throws. The new column's own font size sets its width, while
        /// the line attribute keeps the first column's size.
        /// </summary>
        public void AddCollumn(string text, string fontSize)
        {
            if (collumns.Count == 1)
            {
                var alignment = (IsLeftAlignment) ? Alignments.Right : Alignments.Left;
                collumns.Add(new CollumnElement(alignment, text, fontSize));
                IsLeftAlignment = false;
                IsRightAlignment = false;
            }
            else
            {
                throw new ApplicationException("Попытка добавить третий столбец в класс TextElement");
            }
        }

        public override string ToXmlString()
        {
            // Example: <line fontSize="Medium"> holding a 24-wide "Total" column and an 18-wide
            // "100.00" column.
            return string.Format("<line fontSize=\"{0}\">{1}</line>\n", fontSize, GetCollumns());
        }

        private string GetCollumns()
        {
            string columnsString = "";

            foreach (var collumn in collumns)
            {
                columnsString += collumn.ToXmlString();
            }

            return columnsString;
        }

        public string FontSize
        {
            get { return fontSize; }
        }
    }
}
