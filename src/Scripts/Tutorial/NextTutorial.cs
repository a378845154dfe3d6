/// <summary>
/// Five tutorial steps: tap, swipe up, swipe down, swipe count and money.
/// </summary>
public enum NextTutorial
{
    Tap,
    SwipeUp,
    SwipeDown,
    SwipeCount,
    Money
}
