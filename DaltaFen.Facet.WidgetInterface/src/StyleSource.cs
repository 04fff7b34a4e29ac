/*
 * Ordered collection of uniquely named styles, with a check of whether this source would change a
 * given style.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DaltaFen.Facet.WidgetInterface
{
    public class StyleSource
    {
        public string ImportedFile { get; set; }

        readonly IList<Style> styles = new List<Style>();

        public void Add(Style style)
        {
            // Throws ApplicationException on a duplicate name, which keeps GetStyle's
            // SingleOrDefault from ever seeing two matches.
            if (styles.SingleOrDefault(x => x.Name == style.Name) != null)
            {
                throw new ApplicationException("StyleSource adlready contains style named [" + style.Name + "]");
            }
            styles.Add(style);
        }

        public IEnumerable<Style> GetStyles()
        {
            return styles;
        }

        public Style GetStyle(string styleName)
        {
            return styles.SingleOrDefault(x => x.Name == styleName);
        }

        public bool WillAffect(Style style)
        {
            // A style whose current source is this one is never affected; otherwise the style and
            // then its parent chain are checked.
            if (style.CurrentStyleSource == this)
            {
                return false;
            }
            return ContainsStyleOrParent(style);

        }

        private bool ContainsStyleOrParent(Style style)
        {
            if (style == null) return false;
            Style existedStyle = GetStyle(style.Name);
            if (existedStyle != null)
            {
                // A same-named style here counts unless both it and the checked style are imported
                // from the same file path. When both come from one file, this level has no effect
                // and the search moves on to the parent.
                if (!existedStyle.IsImported || !style.IsImported || (style.FilePath != existedStyle.FilePath))
                {
                    return true;
                }
            }
            return ContainsStyleOrParent(style.Parent);
        }
    }
}
