// Stand-in for the phone's share sheet, a device that is not here: it prints the text shared.
public static class ShareSheet
{
    public static void Share(string text)
    {
        System.Console.WriteLine("Share sheet: " + text);
    }
}
