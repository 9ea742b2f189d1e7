using System.IO;

// Where the shipped data folder is, seen from the test run.
static class Data
{
    public static string Root
    {
        get
        {
            string dir = System.AppContext.BaseDirectory;
            while (!File.Exists(System.IO.Path.Combine(dir, "Client.sln")))
                dir = Directory.GetParent(dir).FullName;
            return System.IO.Path.Combine(dir, "data");
        }
    }

    public static string Path(string relative)
    {
        return System.IO.Path.Combine(Root, relative);
    }
}
