// Stand-in for the ad network's SDK, a service that is not rebuilt here: it prints the ad it is
// asked to show.
public static class AdNetwork
{
    public static void Show(string format)
    {
        System.Console.WriteLine("Ad network: " + format + " ad shown");
    }
}
