// Stand-in for the dubbing back end behind src/Api/RequestApi.cs (smallest form until its issue lands).
namespace DubbingServer
{
    public class Program
    {
        public static void Main(string[] args)
        {
        }
    }
}
