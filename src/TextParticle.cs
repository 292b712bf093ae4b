using UnityEngine;

public class TextParticle : MonoBehaviour {

    public TextMesh text;

    //自分が消える算出間隔
    /// <summary>
    /// The time value used to work out when this particle removes itself.
    /// </summary>
    public float timeStemp;

}
