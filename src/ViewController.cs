/*
 * Queues and shows modal info dialogs ("interstitials") and drives the in-game HUD and menu panel.
 * Callers build Interstitial values from InfoEntry rows and optional InfoButton actions and hand
 * them to PushInterstitial, which appends to pendingInfos. ShowInterstitial lays out only the
 * front item into pooled entry and button slots that SetInfoInterstitialLength creates in Start.
 * AcceptInterstitial pops the front and shows the next one or closes the dialog. Every frame,
 * Update refreshes score, boost and fairy-floss readouts, re-opens the dialog while items are
 * pending, slides the menu panel, and cycles the menu title colour while a menu is open.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Xml.XPath;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using UnityEngine.Events;

/// <summary>
/// One row of an interstitial. A row with a non-null infoImage shows that sprite and a non-null
/// infoText shows that text; textConfig holds the style tokens applied to the text.
/// </summary>
[Serializable]
public class InfoEntry
{
    /// <summary>
    /// Fields left out by a constructor keep these initial values. A null image or text means that
    /// part is hidden, while an empty string still produces a text block, which the tutorials below
    /// use as a spacer row.
    /// </summary>
    public readonly Sprite infoImage = null;
    public readonly string infoText = null;
    public readonly string textConfig = string.Empty;


    public InfoEntry(Sprite infoImage, string infoText, string textConfig)
    {
        this.infoImage = infoImage;
        this.infoText = infoText;
        this.textConfig = textConfig;
    }

    public InfoEntry(Sprite infoImage)
    {
        this.infoImage = infoImage;
    }

    public InfoEntry(string infoText)
    {
        this.infoText = infoText;
    }

    public InfoEntry(Sprite infoImage, string infoText)
    {
        this.infoImage = infoImage;
        this.infoText = infoText;
    }

    public InfoEntry(string infoText, string textConfig)
    {
        this.infoText = infoText;
        this.textConfig = textConfig;
    }

}

/// <summary>
/// One button of an interstitial. Clicking it runs call, and acceptButton chooses which of the
/// button's two icon sub-objects is visible.
/// </summary>
[Serializable]
public class InfoButton
{
    /// <summary>
    /// Accept shows icon slot 0 and Cancel shows icon slot 1. HideForText matches neither test in
    /// ShowInterstitial, so both icons are hidden and only the label shows.
    /// </summary>
    public enum AcceptButton
    {
        Accept = 0,
        Cancel = 1,
        HideForText = 2
    }

    public readonly string buttonText = null;
    public readonly Action call;
    public readonly AcceptButton acceptButton;


    /// <summary>
    /// A labelled button defaults to HideForText, so its text is not covered by an icon.
    /// </summary>
    public InfoButton(string buttonText, Action call)
    {
        this.buttonText = buttonText;
        this.call = call;
        this.acceptButton = AcceptButton.HideForText;
    }

    /// <summary>
    /// An icon-only button gets an empty label rather than null, so assigning it to a Text
    /// component is harmless.
    /// </summary>
    public InfoButton(Action call, AcceptButton acceptButton)
    {
        this.buttonText = string.Empty;
        this.call = call;
        this.acceptButton = acceptButton;
    }

    public InfoButton(string buttonText, Action call, AcceptButton acceptButton)
    {
        this.buttonText = buttonText;
        this.call = call;
        this.acceptButton = acceptButton;
    }
}

/// <summary>
/// One queued dialog: the rows shown top to bottom and the buttons shown left to right.
/// </summary>
[Serializable]
public class Interstitial
{
    public readonly InfoEntry[] infoEntries;
    public readonly InfoButton[] infoButtons;

    /// <summary>
    /// An empty button array, not null, makes ShowInterstitial fall back to its single default
    /// accept button, which just dismisses the dialog.
    /// </summary>
    public Interstitial(InfoEntry[] infoEntries)
    {
        this.infoEntries = infoEntries;
        this.infoButtons = new InfoButton[0];
    }

    public Interstitial(InfoEntry[] infoEntries, InfoButton[] infoButtons)
    {
        this.infoEntries = infoEntries;
        this.infoButtons = infoButtons;
    }
}

/// <summary>
/// Takes the entry and button slot arrays assigned in the inspector and replaces them in Start with
/// freshly instantiated pools, so their inspector values are discarded.
/// </summary>
public class ViewController : MonoInjector<ViewController>
{
    // MENU FIELDS
    private int colorGradientMask = 1;

    /// <summary>
    /// Resting position of the menu panel. Update eases the panel back here whenever no menu is
    /// open.
    /// </summary>
    private Vector3 mainMenuStartPoint;

    // INFO FIELDS
    [SerializeField]
    public MenuTemplate scoreText;
    [SerializeField]
    public Text boostText;
    [SerializeField]
    public Image boostBar;
    [SerializeField]
    public Text fairyFlossInfoText;
    [SerializeField]
    public Image fairyFlossInfoImageBar;
    [SerializeField]
    public Text fairyFlossCountText;
    [SerializeField]
    public GameObject fairyFlossInfoImageContainer;


    // MENU FIELDS
    public MenuTemplate currentMenuTemplate;
    /// <summary>
    /// Container whose subTemplates are the individual menu pages. ChangeMenu hides all of them
    /// before showing the chosen page.
    /// </summary>
    public MenuTemplate mainMenu;
    /// <summary>
    /// Replaced in Start by the CanvasGroup on mainMenu. It is made non-interactable while an
    /// interstitial is on screen.
    /// </summary>
    public CanvasGroup mainMenuCanvasGroup;
    public Sprite rainbowIcon;
    public Sprite fairyFlossIcon;
    public Sprite catOpenMouth;


    /// <summary>
    /// Sub-template 0 and sub-template 1 are swapped by ChangeMenu to reflect whether a menu is
    /// open or closed.
    /// </summary>
    [SerializeField]
    public ButtonTemplate mainMenuButton;
    /// <summary>
    /// Its update callback, set in Start, turns the toggle's number into a power of ten for the buy
    /// multiplier.
    /// </summary>
    [SerializeField]
    public ToggleBarTemplate levelUpMultiply;


    // INTERSTITIAL FIELDS
    [SerializeField]
    public MenuTemplate infoInterstitial;
    /// <summary>
    /// Pool of row slots reused by every interstitial. After Start it holds 10 slots, and rows
    /// beyond the pool size are not shown.
    /// </summary>
    [SerializeField]
    public ListEntryTemplate[] infoInterstitialEntries;
    [SerializeField]
    public GameObject interstitialEntryPrefab;
    /// <summary>
    /// Pool of button slots. After Start it holds 3 slots.
    /// </summary>
    [SerializeField]
    public ButtonTemplate[] infoInterstitialButtons;
    [SerializeField]
    public GameObject interstitialButtonPrefab;

    /// <summary>
    /// Taken from the entry prefab in SetInfoInterstitialLength and used to restore a text block's
    /// x position and width when a row has both image and text.
    /// </summary>
    private float infoEntryTextPosX;
    private float infoEntryTextSizeX;
    /// <summary>
    /// The prefab image's height. It serves as the minimum row height for image rows and as the
    /// width used to centre image-only rows.
    /// </summary>
    private float infoEntryImageSize;

    /// <summary>
    /// The initial width of the score text, read in Start before its size fitter is enabled. It is
    /// used as the digit-width unit in UpdateScrollablePointsView.
    /// </summary>
    private float totalRainbowPointsThreeWidth;
    private float totalPointsThreeWidth;


    /// <summary>
    /// FIFO queue of dialogs. Only index 0 is displayed, and AcceptInterstitial removes it.
    /// </summary>
    [HideInInspector]
    public List<Interstitial> pendingInfos = new List<Interstitial>();




    /// <summary>
    /// Runs in Awake so the registration comes before Start in this scene, where other code reads
    /// MonoInjector&lt;ViewController&gt;.main.
    /// </summary>
    private void Awake()
    {
        RegisterInjection(this);
    }


    /// <summary>
    /// Toggles the menu: if nothing is open it opens the first page, otherwise it closes the open
    /// one.
    /// </summary>
    public void TriggerMenu()
    {
        if (currentMenuTemplate == null)
        {
            ChangeMenu(mainMenu.subTemplates[0]);
        }
        else
        {
            ChangeMenu(null);
        }
    }

    /// <summary>
    /// Switches to the given menu page, or closes the menu when menu is null. A page title is a
    /// dot-separated list of tokens. The first token picks the header text, and each later
    /// "scrollable" or "resetBar" token acts on the sub-template one index before it. For example,
    /// "LevelUp.scrollable" scrolls subTemplates[0] back to the top.
    /// </summary>
    public void ChangeMenu(MenuTemplate menu)
    {
        if (currentMenuTemplate != null)
        {
            // The cases here only break, so the previous page's title has no effect on the result.
            string[] name = currentMenuTemplate.title.Split('.');

            switch (name[0])
            {

                case ("Preferences"):
                    break;

                case ("LevelUp"):
                    break;

                case ("Achievements"):
                    break;

                case ("Premium"):
                    break;

                case ("Howto"):
                    break;

            }
        }

        // Assigned before the null test so that closing (null) and opening share the same tracking
        // field that Update reads.
        currentMenuTemplate = menu;

        if (currentMenuTemplate != null)
        {

            // Hides every page first, so only one page is ever visible after a switch.
            for (int i = 0; i < mainMenu.subTemplates.Length; i++)
            {
                mainMenu.subTemplates[i].gameObject.SetActive(false);
            }

            currentMenuTemplate.gameObject.SetActive(true);
            mainMenuButton.subTemplates[0].gameObject.SetActive(false);
            mainMenuButton.subTemplates[1].gameObject.SetActive(true);


            string[] name = currentMenuTemplate.title.Split('.');

            switch (name[0])
            {
                case ("Preferences"):
                    mainMenu.relatedText.text = TextModel.main.mainMenu;
                    break;
                case ("LevelUp"):
                    mainMenu.relatedText.text = TextModel.main.autoclickerMenu;
                    break;
                case ("Achievements"):
                    mainMenu.relatedText.text = TextModel.main.achievementsMenu;
                    break;
                case ("Premium"):
                    mainMenu.relatedText.text = TextModel.main.premiumMenu;
                    break;
                case ("Howto"):
                    mainMenu.relatedText.text = TextModel.main.howToMenu;
                    break;
            }

            // Starts at index 0, so the first token is also checked here; only the action tokens
            // match.
            for (int i = 0; i < name.Length; i++)
            {
                switch (name[i])
                {
                    case ("scrollable"):
                        currentMenuTemplate.subTemplates[i - 1].rectTransform.anchoredPosition = Vector2.zero;
                        break;
                    case ("resetBar"):
                        currentMenuTemplate.subTemplates[i - 1].GetComponent<Slider>().value = 0;
                        break;
                }
            }
        }
        else
        {
            mainMenuButton.subTemplates[0].gameObject.SetActive(true);
            mainMenuButton.subTemplates[1].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Enqueues the dialog and immediately calls ShowInterstitial. That re-lays out the current
    /// front item, so a newly pushed dialog appears straight away only when the queue was empty.
    /// </summary>
    public void PushInterstitial(Interstitial interstitial)
    {
        pendingInfos.Add(interstitial);
        ShowInterstitial();
    }

    /// <summary>
    /// The array becomes an Interstitial with no buttons, so it gets the default dismiss button.
    /// </summary>
    public void PushInterstitial(params InfoEntry[] interstitial)
    {
        PushInterstitial(new Interstitial(interstitial));
    }

    public void PushInterstitial(InfoEntry interstitial)
    {
        PushInterstitial(new InfoEntry[] { interstitial });
    }

    public void PushInterstitial(string text)
    {
        PushInterstitial(new InfoEntry(text));
    }

    /// <summary>
    /// Dark grey with each channel at 50/255.
    /// </summary>
    public static readonly Color defaultTextColor = new Color(0.196078431f, 0.196078431f, 0.196078431f);


    /// <summary>
    /// Builds the front dialog into the pooled slots and returns without doing anything when the
    /// queue is empty. Rows are stacked downward from y = 0, each taking its measured height, and
    /// the scroll content is then sized to fit. Slots keep their state between dialogs, so every
    /// property used here is reset explicitly.
    /// </summary>
    public void ShowInterstitial()
    {
        if (pendingInfos.Count > 0)
        {
            // Blocks input to the menu underneath until AcceptInterstitial empties the queue.
            mainMenuCanvasGroup.interactable = false;

            infoInterstitial.gameObject.SetActive(true);


            // Scrolls the content back to the top so a new dialog does not open at the previous
            // dialog's scroll offset.
            infoInterstitial.subTemplates[0].rectTransform.anchoredPosition = Vector2.zero;


            // Running top edge for the next row. It only decreases, and at the end its negation is
            // the total content height.
            float y = 0;

            for (int i = 0; i < pendingInfos[0].infoEntries.Length; i++)
            {
                // Rows past the pool size are skipped silently. With 10 slots, an 11th entry is
                // never shown.
                if (i < infoInterstitialEntries.Length)
                {
                    // STEP 1 | ANCHORPOS

                    infoInterstitialEntries[i].gameObject.SetActive(true);
                    infoInterstitialEntries[i].rectTransform.anchoredPosition = new Vector2(0, y);


                    // STEP 2 | CONTENTS

                    if (pendingInfos[0].infoEntries[i].infoImage != null)
                    {
                        infoInterstitialEntries[i].image.gameObject.SetActive(true);
                        infoInterstitialEntries[i].image.sprite = pendingInfos[0].infoEntries[i].infoImage;
                    }

                    // Style, alignment and colour are reset to normal, centred and white before
                    // textConfig is applied, because the slot may hold formatting from an earlier
                    // dialog.
                    if (pendingInfos[0].infoEntries[i].infoText != null)
                    {
                        infoInterstitialEntries[i].relatedText.gameObject.SetActive(true);
                        infoInterstitialEntries[i].relatedText.fontStyle = FontStyle.Normal;
                        infoInterstitialEntries[i].relatedText.alignment = TextAnchor.UpperCenter;
                        infoInterstitialEntries[i].relatedText.color = Color.white;
                        infoInterstitialEntries[i].relatedText.text = pendingInfos[0].infoEntries[i].infoText;

                        // Adds one extra line to the last row's text. The height that the size
                        // fitter measures then includes that line, which leaves space below the
                        // final row.
                        if (i == pendingInfos[0].infoEntries.Length - 1)
                        {
                            infoInterstitialEntries[i].relatedText.text += "\n";
                        }

                        // textConfig is a dot-separated list of tokens, such as "bold.italic".
                        // Tokens that are not recognised are ignored. Because bold and italic
                        // combine in either order, "bold.italic" and "italic.bold" both give
                        // BoldAndItalic. textConfig must not be null; the constructors that omit
                        // it leave it as string.Empty.
                        string[] format = pendingInfos[0].infoEntries[i].textConfig.Split('.');
                        for (int x = 0; x < format.Length; x++)
                        {
                            switch (format[x])
                            {
                                case ("bold"):
                                    if (infoInterstitialEntries[i].relatedText.fontStyle == FontStyle.Italic)
                                    {
                                        infoInterstitialEntries[i].relatedText.fontStyle = FontStyle.BoldAndItalic;
                                        continue;
                                    }
                                    infoInterstitialEntries[i].relatedText.fontStyle = FontStyle.Bold;
                                    continue;
                                case ("italic"):
                                    if (infoInterstitialEntries[i].relatedText.fontStyle == FontStyle.Bold)
                                    {
                                        infoInterstitialEntries[i].relatedText.fontStyle = FontStyle.BoldAndItalic;
                                        continue;
                                    }
                                    infoInterstitialEntries[i].relatedText.fontStyle = FontStyle.Italic;
                                    continue;
                                case ("bolditalic"):
                                    infoInterstitialEntries[i].relatedText.fontStyle = FontStyle.BoldAndItalic;
                                    continue;
                                case ("left"):
                                    infoInterstitialEntries[i].relatedText.alignment = TextAnchor.UpperLeft;
                                    continue;
                                case ("red"):
                                    infoInterstitialEntries[i].relatedText.color = Color.red;
                                    continue;
                            }

                        }

                    }


                    // STEP 3 | CONTENT CALCULATIONS

                    // both
                    if (pendingInfos[0].infoEntries[i].infoImage != null && pendingInfos[0].infoEntries[i].infoText != null)
                    {
                        // For a row with both image and text, the image sits at the row origin and
                        // the text takes the prefab's offset and width beside it.
                        infoInterstitialEntries[i].image.rectTransform.anchoredPosition = Vector2.zero;
                        infoInterstitialEntries[i].relatedText.rectTransform.sizeDelta = new Vector2(infoEntryTextSizeX, infoInterstitialEntries[i].relatedText.rectTransform.sizeDelta.y);
                        infoInterstitialEntries[i].relatedText.rectTransform.anchoredPosition = new Vector2(infoEntryTextPosX, 0);

                        // Forces the size fitter to resize the text height now, so the sizeDelta.y
                        // read below reflects the new text in the same frame.
                        infoInterstitialEntries[i].contentSizeFitter.SetLayoutVertical();


                        // The row is as tall as its text but never shorter than the image. For
                        // example, 30-unit text beside a 64-unit image advances y by 64.
                        y -= Mathf.Clamp(infoInterstitialEntries[i].relatedText.rectTransform.sizeDelta.y, infoEntryImageSize, Mathf.Infinity);
                    }
                    // only image
                    else if (pendingInfos[0].infoEntries[i].infoImage != null)
                    {
                        // The text block is hidden here because an earlier dialog may have left it
                        // active in this slot.
                        infoInterstitialEntries[i].relatedText.gameObject.SetActive(false);
                        // Centres the image horizontally. For a 400-wide row and a 64-unit image,
                        // x = 200 - 32 = 168.
                        infoInterstitialEntries[i].image.rectTransform.anchoredPosition = new Vector2(infoInterstitialEntries[i].rectTransform.sizeDelta.x / 2 - infoEntryImageSize / 2, 0);

                        y -= infoEntryImageSize;
                    }
                    // only text
                    else if (pendingInfos[0].infoEntries[i].infoText != null)
                    {
                        // Hidden explicitly, for the same slot-reuse reason, since the image is
                        // only ever activated and never deactivated above.
                        infoInterstitialEntries[i].image.gameObject.SetActive(false);
                        // A text-only row spans the full row width and starts at x = 0, which
                        // undoes the side offset set when the slot last showed an image row.
                        infoInterstitialEntries[i].relatedText.rectTransform.sizeDelta = new Vector2(infoInterstitialEntries[i].rectTransform.sizeDelta.x, infoInterstitialEntries[i].relatedText.rectTransform.sizeDelta.y);
                        infoInterstitialEntries[i].relatedText.rectTransform.anchoredPosition = new Vector2(0, infoInterstitialEntries[i].relatedText.rectTransform.anchoredPosition.y);


                        infoInterstitialEntries[i].contentSizeFitter.SetLayoutVertical();

                        y -= infoInterstitialEntries[i].relatedText.rectTransform.sizeDelta.y;
                    }
                }
            }

            // Content height is the stacked rows plus 30 units of padding. For rows of 64 and 40,
            // y = -104 and the height becomes 134.
            infoInterstitial.subTemplates[0].rectTransform.sizeDelta = new Vector2(infoInterstitial.subTemplates[0].rectTransform.sizeDelta.x, -y + 30);

            // Hides leftover slots from a longer earlier dialog. When there are more entries than
            // slots, the start index is already past the end, so the loop does nothing.
            for (int i = pendingInfos[0].infoEntries.Length; i < infoInterstitialEntries.Length; i++)
            {
                infoInterstitialEntries[i].gameObject.SetActive(false);
            }



            if (pendingInfos[0].infoButtons.Length > 0)
            {
                for (int i = 0; i < pendingInfos[0].infoButtons.Length; i++)
                {
                    // Copied into a local so that each click listener captures its own index
                    // rather than the shared loop variable.
                    int index = i;

                    infoInterstitialButtons[index].gameObject.SetActive(true);

                    // At most one of the two icons is visible. HideForText leaves both off.
                    infoInterstitialButtons[index].subTemplates[0].gameObject.SetActive(pendingInfos[0].infoButtons[index].acceptButton == InfoButton.AcceptButton.Accept);
                    infoInterstitialButtons[index].subTemplates[1].gameObject.SetActive(pendingInfos[0].infoButtons[index].acceptButton == InfoButton.AcceptButton.Cancel);

                    infoInterstitialButtons[index].relatedText.gameObject.SetActive(true);
                    infoInterstitialButtons[index].relatedText.text = pendingInfos[0].infoButtons[index].buttonText;

                    // Clears the listeners added when this slot was last shown, so one click does
                    // not fire earlier dialogs' actions.
                    infoInterstitialButtons[index].buttonElement.onClick.RemoveAllListeners();
                    infoInterstitialButtons[index].buttonElement.onClick.AddListener(() =>
                    {
                        // The listener looks up pendingInfos[0] when it is clicked, not when it is
                        // added. It runs the action only and does not remove the dialog itself.
                        pendingInfos[0].infoButtons[index].call();
                    });



                    // Centres the row of buttons around x = 0 with one button width between
                    // centres. For 3 buttons 100 wide, x is -100, 0 and 100.
                    infoInterstitialButtons[index].rectTransform.anchoredPosition = new Vector3(-infoInterstitialButtons[index].rectTransform.sizeDelta.x * (pendingInfos[0].infoButtons.Length - 1) * 0.5f + infoInterstitialButtons[index].rectTransform.sizeDelta.x * index, 0, 0);
                }

                for (int i = pendingInfos[0].infoButtons.Length; i < infoInterstitialButtons.Length; i++)
                {
                    infoInterstitialButtons[i].gameObject.SetActive(false);
                }

            }
            else
            {
                // Default when the dialog has no buttons: slot 0 is centred, shows the accept icon
                // with no label, and dismisses the dialog.
                infoInterstitialButtons[0].rectTransform.anchoredPosition = Vector3.zero;

                infoInterstitialButtons[0].subTemplates[0].gameObject.SetActive(true);
                infoInterstitialButtons[0].subTemplates[1].gameObject.SetActive(false);

                infoInterstitialButtons[0].relatedText.gameObject.SetActive(false);

                infoInterstitialButtons[0].buttonElement.onClick.RemoveAllListeners();
                infoInterstitialButtons[0].buttonElement.onClick.AddListener(() =>
                {
                    MonoInjector<ViewController>.main.AcceptInterstitial();
                });

                for (int i = 1; i < infoInterstitialButtons.Length; i++)
                {
                    infoInterstitialButtons[i].gameObject.SetActive(false);
                }
            }
        }

    }

    /// <summary>
    /// The count check keeps a stray call on an empty queue from throwing. After removal, the next
    /// dialog is shown, or the dialog is closed and menu input is re-enabled.
    /// </summary>
    public void AcceptInterstitial()
    {
        if(pendingInfos.Count > 0)
        {
            pendingInfos.RemoveAt(0);
        }

        if (pendingInfos.Count > 0)
        {
            ShowInterstitial();
        }
        else
        {
            infoInterstitial.gameObject.SetActive(false);

            mainMenuCanvasGroup.interactable = true;
        }
    }

    /// <summary>
    /// Creates the pools: length row slots under content sub-template 0 and 3 button slots under
    /// sub-template 1. It also caches the prefab measurements that ShowInterstitial's layout relies
    /// on, so it must run before the first ShowInterstitial call. The interstitial is activated
    /// while the pools are built, and its previous active state is restored afterwards.
    /// </summary>
    private void SetInfoInterstitialLength(int length)
    {
        ListEntryTemplate entryTemplate = interstitialEntryPrefab.GetComponent<ListEntryTemplate>();
        infoEntryTextPosX = entryTemplate.relatedText.rectTransform.anchoredPosition.x;
        infoEntryTextSizeX = entryTemplate.relatedText.rectTransform.sizeDelta.x;
        infoEntryImageSize = entryTemplate.image.rectTransform.sizeDelta.y;

        bool activity = infoInterstitial.gameObject.activeSelf;

        infoInterstitial.gameObject.SetActive(true);

        infoInterstitialEntries = new ListEntryTemplate[length];
        for (int i = 0; i < length; i++)
        {
            GameObject temp = Instantiate(interstitialEntryPrefab);
            ListEntryTemplate tempEntry = temp.GetComponent<ListEntryTemplate>();
            // Passing false keeps the prefab's local position, size and scale relative to the new
            // parent instead of preserving its world placement.
            tempEntry.rectTransform.SetParent(infoInterstitial.subTemplates[0].rectTransform, false);

            infoInterstitialEntries[i] = tempEntry;
        }

        int buttonNumber = 3;
        infoInterstitialButtons = new ButtonTemplate[buttonNumber];
        for (int i = 0; i < buttonNumber; i++)
        {
            GameObject temp = Instantiate(interstitialButtonPrefab);
            ButtonTemplate tempEntry = temp.GetComponent<ButtonTemplate>();
            tempEntry.rectTransform.SetParent(infoInterstitial.subTemplates[1].rectTransform, false);

            infoInterstitialButtons[i] = tempEntry;
        }

        infoInterstitial.gameObject.SetActive(activity);
    }

    /// <summary>
    /// Writes points with a digit count that grows as the text scrolls left, then centres the
    /// container while the text is narrower than it. For didgits 3, defaultWidth 100 and anchored x
    /// -250, -(-249.5)/100 = 2.495 rounds up to 3, so 6 is passed to GetString. At x = 0 the count
    /// stays 3.
    /// </summary>
    public void UpdateScrollablePointsView(ScalableInt points, MenuTemplate container, Text text, float defaultWidth, int didgits)
    {
        text.text = points.GetString(didgits + Mathf.CeilToInt(-(text.rectTransform.anchoredPosition.x + 0.5f) / defaultWidth)) + TextModel.main.currency;

        if (container != null)
        {
            // The 2-unit margin avoids switching modes when the widths are nearly equal. For a
            // container 300 wide and text 200 wide, x = 150 - 100 = 50.
            if (text.rectTransform.sizeDelta.x < container.rectTransform.sizeDelta.x - 2)
            {
                container.rectTransform.anchoredPosition = new Vector2(container.rectTransform.sizeDelta.x / 2 - text.rectTransform.sizeDelta.x / 2, 0);
            }
            else
            {
                container.rectTransform.anchoredPosition = Vector2.zero;
            }
        }
    }

    private void Start()
    {
        mainMenuStartPoint = mainMenu.rectTransform.anchoredPosition;
        mainMenuCanvasGroup = mainMenu.GetComponent<CanvasGroup>();

        // Builds 10 row slots and replaces the inspector-assigned entry and button arrays.
        SetInfoInterstitialLength(10);

        levelUpMultiply.callWhenUpdate = () =>
        {
            // The buy multiplier is 10 raised to the toggle's number, rounded. For example, 2
            // gives 100.
            MonoInjector<UnicatController>.main.buyMultiplyer = Mathf.RoundToInt(Mathf.Pow(10, levelUpMultiply.GetNumber()));
        };

        // Read before the size fitter is enabled on the next line, so it holds the laid-out width
        // rather than a width fitted to the current text.
        totalRainbowPointsThreeWidth = scoreText.relatedText.rectTransform.sizeDelta.x;

        scoreText.relatedText.GetComponent<ContentSizeFitter>().enabled = true;
        // The holder is made three times that width, giving the text room to grow when the fitter
        // widens it.
        scoreText.rectTransform.sizeDelta = new Vector2(totalRainbowPointsThreeWidth * 3, scoreText.rectTransform.sizeDelta.y);


        // Same set-up for the total-points text in the achievements list, which Update refreshes
        // while a menu is open.
        totalPointsThreeWidth = ListEntryFactory.main.achievementList.subTemplates[0].subTemplates[0].relatedText.rectTransform.sizeDelta.x;
        ListEntryFactory.main.achievementList.subTemplates[0].subTemplates[0].relatedText.GetComponent<ContentSizeFitter>().enabled = true;
        ListEntryFactory.main.achievementList.subTemplates[0].subTemplates[0].rectTransform.sizeDelta = new Vector2(totalPointsThreeWidth * 3, ListEntryFactory.main.achievementList.subTemplates[0].subTemplates[0].rectTransform.sizeDelta.y);
    }

    private void Update()
    {
        UpdateScrollablePointsView(MainController.main.playerRBPoints, scoreText, scoreText.relatedText, totalRainbowPointsThreeWidth, 3);

        // Rebuilt every frame. The boost part is appended only while the boost value is non-zero.
        boostText.text = TextModel.main.GenerateTabPowerPointsText();

        if(MainController.main.playerCurrentBoost != ScalableInt.Set(0))
        {
            boostText.text += TextModel.main.GenerateBoostPointsText();
        }

        // Reset to normal white each frame, so the warning styles below apply only while their
        // conditions hold.
        boostText.fontStyle = FontStyle.Normal;
        boostText.color = Color.white;
        if (MainController.main.playerBoostCurrentLifespan > 0)
        {
            if(MainController.main.playerBoostCurrentLifespan <= 2)
            {
                // In the last 2 seconds the text blinks every 0.25 s. For example, 1.7 gives floor
                // 6 (even), which is red bold, and 1.9 gives 7, which is white.
                if(Mathf.FloorToInt(MainController.main.playerBoostCurrentLifespan / 0.25f) % 2 == 0)
                {
                    boostText.fontStyle = FontStyle.Bold;
                    boostText.color = Color.red;
                }
                else
                {
                    boostText.color = Color.white;
                }
            }
            else if (MainController.main.playerBoostCurrentLifespan <= 5)
            {
                // Between 2 and 5 seconds left, the text is bold but stays white.
                boostText.fontStyle = FontStyle.Bold;
            }
        }

        // Eases the bar toward the remaining fraction of the boost, covering a share of the gap
        // each frame proportional to deltaTime × 3, instead of jumping to it.
        boostBar.fillAmount = Mathf.Lerp(boostBar.fillAmount, MainController.main.playerBoostCurrentLifespan / MainController.main.playerBoostDuration, Time.deltaTime * 3);

        if(MainController.main.playerBoostCurrentLifespan > 0)
        {
            fairyFlossInfoText.text = TextModel.main.GenerateFairyFlossText();
            // The font grows 3 points for each boost step above 1. For a base size of 20 and
            // currentBoostAdd 3, this gives 26.
            fairyFlossInfoText.fontSize = fairyFlossCountText.fontSize + (MonoInjector<UnicloudController>.main.currentBoostAdd - 1) * 3;
        }
        else
        {
            fairyFlossInfoText.text = string.Empty;
        }

        // The bar fills as the respawn timer runs down. For 3 seconds left of 10, fillAmount is
        // 0.7.
        fairyFlossInfoImageBar.fillAmount = 1 - MonoInjector<UnicloudController>.main.currentFairyFlossRespawnTime / MonoInjector<UnicloudController>.main.fairyFlossRespawnDuration;

        fairyFlossCountText.text = MonoInjector<UnicloudController>.main.currentFairyFlossCount.ToString() + " / " + MonoInjector<UnicloudController>.main.maxFairyFloss.ToString();



        //interstitial
        if (infoInterstitial.gameObject.activeSelf == false && pendingInfos.Count > 0)
        {
            // Re-opens the dialog if it is inactive while items remain queued.
            ShowInterstitial();
        }


        if(currentMenuTemplate == null)
        {
            // When closed, the panel eases back to its start point, with the step scaled by
            // deltaTime × 5.
            mainMenu.rectTransform.anchoredPosition = Vector2.Lerp(mainMenu.rectTransform.anchoredPosition3D, mainMenuStartPoint, Time.deltaTime * 5);
        }
        else
        {
            // When open, the panel slides to the origin at a fixed 3000 units per second.
            mainMenu.rectTransform.anchoredPosition = Vector2.MoveTowards(mainMenu.rectTransform.anchoredPosition3D, Vector3.zero, Time.deltaTime * 3000);

            UpdateScrollablePointsView(MainController.main.totalCollectedPoints, null, ListEntryFactory.main.achievementList.subTemplates[0].subTemplates[0].relatedText, totalPointsThreeWidth, 3);

            //color change menu start
            float l = 0;
            // The absolute value of colorGradientMask (1, 2 or 3) picks the red, green or blue
            // channel, and its sign picks the direction.
            switch (Mathf.Abs(colorGradientMask))
            {
                case (1):
                    l = mainMenu.relatedText.color.r;
                    break;
                case (2):
                    l = mainMenu.relatedText.color.g;
                    break;
                case (3):
                    l = mainMenu.relatedText.color.b;
                    break;
            }
            // Moves the selected channel by deltaTime in the mask's direction and clamps it to [0,
            // 1], so the exact end values tested below can be reached.
            l = Mathf.Clamp(l + Time.deltaTime * colorGradientMask / Mathf.Abs(colorGradientMask), 0, 1);
            switch (Mathf.Abs(colorGradientMask))
            {
                case (1):
                    mainMenu.relatedText.color = new Color(l, mainMenu.relatedText.color.g, mainMenu.relatedText.color.b);
                    break;
                case (2):
                    mainMenu.relatedText.color = new Color(mainMenu.relatedText.color.r, l, mainMenu.relatedText.color.b);
                    break;
                case (3):
                    mainMenu.relatedText.color = new Color(mainMenu.relatedText.color.r, mainMenu.relatedText.color.g, l);
                    break;
            }
            // At either end of the range, the mask moves to the next channel and reverses
            // direction. Starting from 1, it runs +red, -green, +blue, -red, +green, -blue, and
            // then back to +red.
            if (l == 0 || l == 1)
            {
                colorGradientMask += Mathf.RoundToInt(colorGradientMask / Mathf.Abs(colorGradientMask));
                colorGradientMask *= -1;
                // Wraps ±4 back to the first channel with the same sign.
                if (colorGradientMask == -4) colorGradientMask = -1;
                if (colorGradientMask == 4) colorGradientMask = 1;
            }
            //color change menu end
        }
    }


    // FAIRYFLOSS VIEWS
    public void UpdateFairyFlossView()
    {
        // Shows image containers 1 up to the current count and hides the rest. For a count of 3,
        // containers 1–3 are shown. Each container is reset to its parent's origin, and child 1 of
        // its parent gets the same visibility.
        for (int i = 1; i < MonoInjector<UnicloudController>.main.fairyFlossImageContainers.Length; i++)
        {
            bool activity = i <= MonoInjector<UnicloudController>.main.currentFairyFlossCount;

            MonoInjector<UnicloudController>.main.fairyFlossImageContainers[i].SetActive(activity);
            MonoInjector<UnicloudController>.main.fairyFlossImageContainers[i].transform.localPosition = Vector3.zero;
            MonoInjector<UnicloudController>.main.fairyFlossImageContainers[i].transform.parent.GetChild(1).gameObject.SetActive(activity);
        }

        // Container 0 is always hidden and re-centred, whatever the count.
        MonoInjector<UnicloudController>.main.fairyFlossImageContainers[0].SetActive(false);
        MonoInjector<UnicloudController>.main.fairyFlossImageContainers[0].transform.localPosition = Vector3.zero;

        // Range with integer arguments excludes its maximum, so h is 0 or 1. The dragged colour is
        // therefore (0, random green, 1) or (1, random green, 0).
        int h = UnityEngine.Random.Range(0, 2);
        MonoInjector<UnicloudController>.main.draggedFairyFlossMaterial.color = new Color(h, UnityEngine.Random.Range(0f, 1f), 1 - h);
    }


    // TUT ZONE
    public void ShowTut_Basics()
    {
        PushInterstitial(new InfoEntry[]
            {
                new InfoEntry(rainbowIcon),
                new InfoEntry(TextModel.main.firstWelcomeText)
            });
    }

    public void ShowTut_FairyFloss()
    {
        // The empty-string rows have no image and empty text, so they lay out as text-only spacer
        // rows between the sections.
        PushInterstitial(new InfoEntry[]
            {
                new InfoEntry(fairyFlossIcon),
                new InfoEntry(TextModel.main.tutorial_fairyFloss),
                new InfoEntry(string.Empty),
                new InfoEntry(ListEntryFactory.main.autoclickerImages[2], TextModel.main.GenerateSpecialsText(2), "left"),
                new InfoEntry(string.Empty),
                new InfoEntry(ListEntryFactory.main.autoclickerImages[4], TextModel.main.GenerateSpecialsText(4), "left")
            });
    }

    public void ShowTut_OfflineTime()
    {
        // The SecToHourMin result is used as the format string, with the first short time unit
        // filling its {0} placeholder. The second unit is appended after it.
        PushInterstitial(new InfoEntry[]
            {
                new InfoEntry(catOpenMouth),
                new InfoEntry(TextModel.main.offlineLimit),
                new InfoEntry(string.Format(MathController.SecToHourMin(MainController.main.playerOfflineTimeStorage), " " + TextModel.main.timeShort[0] + " ") + " " + TextModel.main.timeShort[1], "italic"),
                new InfoEntry(string.Empty),
                new InfoEntry(ListEntryFactory.main.autoclickerImages[5], TextModel.main.GenerateSpecialsText(5), "left")
            });
    }
}
