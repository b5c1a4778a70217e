// Stand-in for the LeanTween plug-in: the eases the game names (in the plug-in's order).
public enum LeanTweenType
{
    linear,
    easeOutQuad,
    easeInOutQuad,
    easeInCubic,
    easeOutCubic,
    easeInOutCubic,
    easeInOutQuart,
    easeInSine,
    easeOutSine,
    easeInOutSine,
    easeInOutBounce,
    easeInBack,
    easeOutBack,
    easeInOutBack
}
