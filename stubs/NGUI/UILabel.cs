// Stand-in for NGUI (UILabel): a text widget; the host's `screen` lists shown labels with their text.
public class UILabel : UIWidget
{
    public string text;
}
