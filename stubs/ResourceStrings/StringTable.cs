// Stand-in for the program's hidden string table (ResourceStrings.StringTable). It holds and
// decodes no strings: every id gives "{0}", so each String.Format shows its value alone.
namespace ResourceStrings
{
    public static class StringTable
    {
        public static string Get(int id)
        {
            return "{0}";
        }
    }
}
