/*
 * Two value-type records of public string fields, all null by default; matchIDs holds the same
 * four kinds of data plus a mode field.
 */
namespace RQM
{
    public struct NEResult
    {
        public string mid;
        public string name;
        public string custom_link;

        public string artist;

    }
    public struct matchIDs
    {
        public string mid;
        public string name;
        public string artis;

        public string custom_link;
        public string mode;
    }
}
