/*
 * Data holder with three string properties, all freely readable and writable.
 */
namespace UPassistant
{
    public class bilibili_dmitem
    {

        public string Name{get;set;}
        public string Content{get;set;}
        public string Time{get;set;}

    }
}
