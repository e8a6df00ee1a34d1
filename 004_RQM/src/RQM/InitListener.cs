/*
 * Two plain structs of public string fields, with no methods or logic.
 */
namespace RQM
{
    public struct NEResult
    {
        public string mid, name, custom_link, artist;
    }

    public struct matchIDs
    {
        public string mid, name, artis, custom_link, mode;
    }
}
