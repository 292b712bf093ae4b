/*
 * Base component for menu elements. It holds a title, optional related text and nested templates,
 * and Awake fills in the RectTransform from the same GameObject when none is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuTemplate : MonoBehaviour {

    //xmlの文言と一致
    public string title;

    //もし参照されてなかったら
    public RectTransform rectTransform;

    //関係するテキストがあったら
    public Text relatedText;

    //中に何かあるならば
    public MenuTemplate[] subTemplates;

    protected virtual void Awake() {

        if (!rectTransform) {

            rectTransform = gameObject.GetComponent<RectTransform>();

        }

    }

}
