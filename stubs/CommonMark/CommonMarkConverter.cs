// Stand-in for CommonMark.NET (not served here): CommonMarkConverter.Convert hands on to Markdig.
namespace CommonMark
{
    public static class CommonMarkConverter
    {
        public static string Convert(string source)
        {
            return Markdig.Markdown.ToHtml(source ?? string.Empty);
        }
    }
}
