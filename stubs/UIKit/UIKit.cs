// Stand-in for the UI kit's widgets and tweens (UILabel, UISprite, UIPanel, TweenScale, TweenRotation),
// which are not available here: labels and sprites keep what the scripts set; a tween plays from `from`
// to `to` over duration seconds, looping, while enabled.
using UnityEngine;

public class UILabel : MonoBehaviour
{
    public string text = "";
}

public class UISprite : MonoBehaviour
{
    public float fillAmount = 1f;
}

public class UIPanel : MonoBehaviour
{
    public float alpha = 1f;
}

public abstract class UITweener : MonoBehaviour
{
    public Vector3 from, to = Vector3.one;
    public float duration = 1f;
    float factor;

    void Update()
    {
        factor = (factor + Time.deltaTime / duration) % 1f;
        Apply(Vector3.Lerp(from, to, factor));
    }

    protected abstract void Apply(Vector3 value);
}

public class TweenScale : UITweener
{
    protected override void Apply(Vector3 value) => transform.localScale = value;
}

public class TweenRotation : UITweener
{
    protected override void Apply(Vector3 value) => transform.localEulerAngles = value;
}
