/*
 * The animation a FeedbackButton plays when it is tapped.
 */
namespace TalraNix.UI.CustomControls
{
    public enum FeedbackButtonAnimation
    {
        None,
        Opacity,
        Rotation,
        Translation,
        Scale
    }
}
