// Stand-in for DOTween (Demigiant's tweening library), written for this project: the ease curves.
namespace DG.Tweening.Core.Easing
{
    public static class EaseManager
    {
        // Position from 0 (start) to 1 (end) after 'time' of 'duration' seconds.
        public static float Evaluate(Ease ease, float time, float duration)
        {
            float t = duration > 0f ? time / duration : 1f;
            if (ease == Ease.Linear)
            {
                return t;
            }
            if (ease != Ease.InOutBack)
            {
                return t * (2f - t); // OutQuad, the default
            }
            const float s = 1.70158f * 1.525f;
            t *= 2f;
            if (t < 1f)
            {
                return 0.5f * t * t * ((s + 1f) * t - s);
            }
            t -= 2f;
            return 0.5f * (t * t * ((s + 1f) * t + s) + 2f);
        }
    }
}
