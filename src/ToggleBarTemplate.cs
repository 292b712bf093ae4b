/*
 * Makes a row of buttons act as a single-choice selector. The chosen button is made
 * non-interactable and the previous one is re-enabled. callWhenUpdate fires when the choice
 * changes.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class ToggleBarTemplate : MenuTemplate {

    public bool doNotInitialize;

    //現在選ばれているボタンの番号
    int currentIndex;

    public ButtonTemplate[] buttons;

    //クライスを通じてUpdate時に何かをしても良いように、というか、クリックイベント準拠Updateで何かやろうとして、入れておく場所
    public Action callWhenUpdate;

    void Start() {
        // Without this flag, the bar selects button 0 when it starts.
        if (!doNotInitialize) {
            SetTo(0);
        }

    }

    public void SetTo (int number) {

        //一つ前の要素を解除
        buttons[currentIndex].buttonElement.interactable = true;

        //次の要素をエネイブル
        buttons[number].buttonElement.interactable = false;

        // currentIndex starts at 0, so the first SetTo(0) and any repeat of the current choice
        // only refresh the buttons and fire no callback.
        if (currentIndex != number) {
            //番号を更新
            currentIndex = number;
            if(callWhenUpdate != null) {
                callWhenUpdate();
            }
        }
    }

    public int GetNumber() {

        return currentIndex;

    }

}
