/*
 * Specialised menu templates. ButtonTemplate finds its Button and, when unset, takes its related
 * Text from its first child. ListEntryTemplate only adds fields for an image, buttons and a size
 * fitter.
 */
using UnityEngine;
using UnityEngine.UI;

//ボタンテンプレート
public class ButtonTemplate : MenuTemplate {

    //ボタン本体。セットされていない場合は補助をする
    public Button buttonElement;

    protected override void Awake() {

        // Runs the base lookup first, so rectTransform is set as well.
        base.Awake();

        if (!buttonElement) {

            buttonElement = gameObject.GetComponent<Button>();

        }

        //そもそもセットされてない場合であり、参照すべきtextが無い場合は処理しない
        if (!relatedText) {

            //もし操作すべき対象が中にあってそれを処理する場合
            if (transform.childCount > 0 && transform.GetChild(0).GetComponent<Text>()) {

                // Only the first child is checked; a Text deeper in the hierarchy is not picked
                // up.
                relatedText = transform.GetChild(0).GetComponent<Text>();

            }

        }

    }

}

//リストに並べられるエントリーテンプレート
public class ListEntryTemplate : MenuTemplate {

    //画像コンポーネントが宣言されていない場合は後で入れる
    public Image image;

    //ボタンが入っている場合はここに入れる
    public ButtonTemplate[] buttons;

    //サイズを変形させるならば
    public ContentSizeFitter contentSizeFitter;

}
