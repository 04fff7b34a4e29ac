/*
 * Counts consecutive paper feeds: a count of 1 renders as <feed/> and larger counts as
 * <feed>n</feed>, e.g. <feed>3</feed>, each followed by a newline.
 */
namespace DaltaFen.ObveFen.Core.Protocol.PdsFormatter.PdsToXmlCheckConverter
{
    public class FeedElement : CheckElement
    {
        private int feedCount;

        public FeedElement()
        {
            feedCount = 1;
        }

        public void IncrementFeedLine()
        {
            feedCount++;
        }

        public override string ToXmlString()
        {
            if (feedCount == 1)
            {
                return "<feed/>\n";
            }
            return string.Format("<feed>{0}</feed>\n",feedCount);
        }
    }
}
