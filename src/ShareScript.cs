/// <summary>
/// Builds a boast message around the score and hands it to the share sheet.
/// </summary>
public class ShareScript
{
    public static void ShareText(int score)
    {
        ShareSheet.Share("I scored " + score + " in my plane. Can you beat it?");
    }
}
