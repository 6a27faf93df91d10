// Stand-in for the game's analytics server: a small console program (filled by the stand-ins issue).
namespace AnalyticsServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            return 0;
        }
    }
}
