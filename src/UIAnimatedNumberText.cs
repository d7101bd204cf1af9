/*
 * An animated text showing a number that it remembers, so it can count up.
 */
public class UIAnimatedNumberText : UIAnimatedText
{
    public int numberValue;

    public void SetValue(int value, bool animate)
    {
        numberValue = value;
        SetValue(value.ToString(), animate);
    }

    public void Increment(bool animate)
    {
        SetValue(numberValue + 1, animate);
    }
}
