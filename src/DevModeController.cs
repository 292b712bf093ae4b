/*
 * Hidden developer menu drawn with Unity's immediate-mode GUI. Input receives a sequence of taps;
 * when it matches the ten-step code computed from the current or previous minute, inGUI is set to
 * DevGUI and OnGUI starts drawing it, while Reset clears it again. The menu offers point cheats
 * and a browser for files in persistentDataPath that can copy, rename, delete and read them. Text
 * is shown through the view controller's interstitial queue. The menu stays open only while that
 * queue holds at least one interstitial, so every mode change pushes one.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using System.Collections;

public class DevModeController : MonoInjector<DevModeController>
{
    #region variables
    /// <summary>
    /// Index into valid1 and valid2 of the next expected input.
    /// </summary>
    int currentStep = 0;
    const float cooldownDuration = 4f;
    /// <summary>
    /// Seconds left before an unfinished sequence expires; Update counts it down and Input restarts
    /// it at cooldownDuration.
    /// </summary>
    float cooldown = 0f;
    [SerializeField]
    int[] valid1;
    [SerializeField]
    int[] valid2;

    DevMode devMode = DevMode.FileView;
    const System.Action emptyAction = null;
    System.Action inGUI;
    System.Action filledAction;

    /// <summary>
    /// Page of the file list, or the slot number inserted into rename targets while in
    /// RenameOptions.
    /// </summary>
    int page = 0;
    string[] files = new string[0];
    /// <summary>
    /// Index into files, or -1 when no file is selected.
    /// </summary>
    int choosenFile = -1;

    /// <summary>
    /// Held in a field so OnFileView can close a reader left open by a failed read.
    /// </summary>
    StreamReader reader;
    #endregion

    #region monobehaviour methods
    /// <summary>
    /// Recomputes both codes about once a minute on unscaled time, so they stay current even when
    /// the game's time scale is changed.
    /// </summary>
    IEnumerator RefreshDelayed()
    {
        while (true)
        {
            Refresh();
            yield return new WaitForSecondsRealtime(59f);
        }
    }
    void Refresh()
    {
        // valid2 uses the previous minute, so a sequence entered just after a minute change is
        // still accepted.
        valid1 = CalcCode(System.DateTime.Now);
        valid2 = CalcCode(System.DateTime.Now.AddMinutes(-1d));
    }
    /// <summary>
    /// Builds ten values in the range 1 to 4. Each even slot comes from the sine of the minute with
    /// its own factor and offset, rounded, taken modulo 4 and plus 1; because the rounded value
    /// stays positive, the result is always 1 to 4. Each odd slot is derived from the slot before
    /// it.
    /// </summary>
    int[] CalcCode(System.DateTime dateTime)
    {
        int[] toReturn = new int[] {
						(Mathf.RoundToInt(Mathf.Sin((float)dateTime.Minute / 60f) * 100 + 123))%4 + 1,
						0,
						(Mathf.RoundToInt(Mathf.Sin((float)dateTime.Minute * 7f / 60f) * 100 + 107))%4 + 1,
						0,
						(Mathf.RoundToInt(Mathf.Sin((float)dateTime.Minute * 3f / 60f) * 100 + 113))%4 + 1,
						0,
						(Mathf.RoundToInt(Mathf.Sin((float)dateTime.Minute * 0.5f / 60f) * 100 + 111))%4 + 1,
						0,
						(Mathf.RoundToInt(Mathf.Sin((float)dateTime.Minute * 1.5f / 60f) * 100 + 109))%4 + 1,
						0
					};
        // For example, if toReturn[0] is 2, toReturn[1] is (2+1)%4+1 = 4; if toReturn[2] is 3,
        // toReturn[3] is (3+3)%4+1 = 3.
        toReturn[1] = (toReturn[0] + 1) % 4 + 1;
        toReturn[3] = (toReturn[2] + 3) % 4 + 1;
        toReturn[5] = (toReturn[4] + 2) % 4 + 1;
        toReturn[7] = (toReturn[6] + 2) % 4 + 1;
        toReturn[9] = (toReturn[8] + 2) % 4 + 1;

        return toReturn;
    }

    void Start()
    {
        // In the editor the menu is granted without a code; filledAction is already set because
        // Awake runs before Start.
        if (Application.isEditor)
        {
            inGUI = filledAction;
            MonoInjector<ViewController>.main.PushInterstitial("DevMode access granted!");
        }
        StartCoroutine(RefreshDelayed());
    }
    void Update()
    {
        cooldown -= Time.deltaTime;
    }

    void Awake()
    {
        MonoInjector<DevModeController>.RegisterInjection(this);
        filledAction = new System.Action(DevGUI);
    }
    #endregion
    /// <summary>
    /// Each matched input advances one step, and any step may match either code. A wrong input
    /// resets to step 0 without being re-checked as a first step. After the tenth match the menu
    /// opens.
    /// </summary>
    public void Input(int input)
    {
        // If more than cooldownDuration (4 s) has passed since the last input, a partial sequence
        // is discarded before this input is judged.
        if (currentStep > 0 && cooldown <= 0f)
        {
            Reset();
        }
        if (input == valid1[currentStep] || input == valid2[currentStep])
        {
            currentStep++;
            if (currentStep >= valid1.Length)
            {
                // Reset clears inGUI, so the menu is assigned after it.
                Reset();
                MonoInjector<ViewController>.main.PushInterstitial("DevMode access granted!");
                inGUI =  filledAction;
            }
        }
        else
        {
            Reset();
        }
        cooldown = cooldownDuration;
    }
    void OnFileView()
    {
        // Reloads the directory listing, pushes one empty interstitial so the menu stays open, and
        // drops any selection and reader.
        files = Directory.GetFiles(Application.persistentDataPath);
        PushLines(new string[] { string.Empty });
        choosenFile = -1;
        if (reader != null)
        {
            reader.Close();
            reader = null;
        }
        devMode = DevMode.FileView;
    }

    /// <summary>
    /// Clears all pending interstitials, then splits lines into interstitials of
    /// infoInterstitialEntries.Length entries each, with the last one holding the remainder. With
    /// 10 lines and 4 entries each, 3 interstitials hold 4, 4 and 2 lines.
    /// </summary>
    void PushLines(string[] lines)
    {
        while (MonoInjector<ViewController>.main.pendingInfos.Count > 0)
        {
            MonoInjector<ViewController>.main.AcceptInterstitial();
        }
        int requiredInterstitials = Mathf.CeilToInt(lines.Length / (float)MonoInjector<ViewController>.main.infoInterstitialEntries.Length);
        for (int i = 0; i < requiredInterstitials; i++)
        {
            int entries = MonoInjector<ViewController>.main.infoInterstitialEntries.Length;
            if (lines.Length < (i + 1) * MonoInjector<ViewController>.main.infoInterstitialEntries.Length)
            {
                // Only the last chunk is short: 10 - (3 - 1) * 4 = 2.
                entries = lines.Length - (requiredInterstitials - 1) * MonoInjector<ViewController>.main.infoInterstitialEntries.Length;
            }
            InfoEntry[] toDisplay = new InfoEntry[entries];
            for (int j = 0; j < toDisplay.Length; j++)
            {
                toDisplay[j] = new InfoEntry(lines[j + i * MonoInjector<ViewController>.main.infoInterstitialEntries.Length], "left");
            }
            MonoInjector<ViewController>.main.PushInterstitial(toDisplay);
        }
    }

    void Reset()
    {
        currentStep = 0;
        inGUI = emptyAction;
    }

    readonly string[] possibleNewNames = { "data{0}.uni", "data{0}.new", "data{0}.nex", "data{0}_x_....bup", "data{0}_....bup" };

    void OnGUI()
    {
        if (inGUI != null)
        {
            inGUI();
        }
    }
    enum DevMode
    {
        Prefs,
        FileView,
        FileOptions,
        RenameOptions,
        ConfirmDelete,
        ReadFile
    }
    void DevGUI()
    {
        // Scales the GUI so 300 units span the screen width, which places the 200-unit menu in the
        // left two thirds.
        GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.AngleAxis(0, Vector3.up), new Vector3((float)Screen.width / 300, (float)Screen.width / 300, 1f));
        // Closing rule: outside ReadFile, once every pending interstitial has been accepted, the
        // menu stops drawing from the next frame.
        if (devMode != DevMode.ReadFile && MonoInjector<ViewController>.main.pendingInfos.Count < 1)
        {
            inGUI = emptyAction;
        }

        if (devMode != DevMode.ReadFile)
        {
            GUI.Box(new Rect(0, 0, 200, 300), string.Empty);
        }
        if (GUI.Button(new Rect(0, 0, 50, 50), "#"))
        {
            devMode = DevMode.Prefs;
        }
        if (GUI.Button(new Rect(50, 0, 50, 50), "/"))
        {
            OnFileView();
        }
        GUI.Box(new Rect(100, 0, 100, 50), devMode.ToString());

        switch (devMode)
        {
            case DevMode.Prefs:

                if (GUI.Button(new Rect(0, 50, 100, 30), "Rb x 2"))
                {
                    MonoInjector<MainController>.main.AddPoints(MonoInjector<MainController>.main.playerRBPoints);
                }
                if (GUI.Button(new Rect(100, 50, 100, 30), "Rb + 10%"))
                {
                    MonoInjector<MainController>.main.AddPoints(MonoInjector<MainController>.main.playerRBPoints * 0.1m);
                }
                if (GUI.Button(new Rect(0, 80, 100, 30), "Rb + 1K"))
                {
                    MonoInjector<MainController>.main.AddPoints(ScalableInt.Set(1000u));
                }
                if (GUI.Button(new Rect(100, 80, 100, 30), "Rb + 1M"))
                {
                    MonoInjector<MainController>.main.AddPoints(ScalableInt.Set(new List<uint> { 0u, 100u }));
                }
                if (GUI.Button(new Rect(0, 110, 100, 30), "Rb - 1K"))
                {
                    MonoInjector<MainController>.main.playerRBPoints -= ScalableInt.Set(1000u);
                }
                if (GUI.Button(new Rect(100, 110, 100, 30), "Rb - 1M"))
                {
                    MonoInjector<MainController>.main.playerRBPoints -= ScalableInt.Set(new List<uint> { 0u, 100u });
                }
                if (GUI.Button(new Rect(0, 140, 200, 30), "delete all Rb"))
                {
                    MonoInjector<MainController>.main.playerRBPoints = ScalableInt.Set(0u);
                }

				if (GUI.Button(new Rect(0, 170, 200, 30), "Set to first session"))
                {
					MonoInjector<MainController>.main.SetIsFirstSessionTrue();
				}
				break;
            case DevMode.FileView:
                // Shows eight files per page. page may go negative or past the end; out-of-range
                // slots are simply not drawn. Each button shows only the file name, split on both
                // path separators.
                for (int i = page * 8; i < page * 8 + 8; i++)
                {
                    if (i >= 0 && i < files.Length)
                    {
                        string[] splitname = files[i].Split('/', '\\');
                        if (GUI.Button(new Rect(0, 50 + 25 * (i - page * 8), 200, 25), splitname[splitname.Length - 1]))
                        {
                            choosenFile = i;
                            devMode = DevMode.FileOptions;
                        }
                    }
                }
                if (GUI.Button(new Rect(0, 250, 50, 50), "<"))
                {
                    page--;
                }
                if (GUI.Button(new Rect(150, 250, 50, 50), ">"))
                {
                    page++;
                }
                GUI.Box(new Rect(50, 275, 100, 25), "Page: " + page);
                break;
            case DevMode.FileOptions:
                if (GUI.Button(new Rect(0, 50, 200, 50), "Rename"))
                {
                    // Rename targets start at slot 1; the pager below changes the number inserted
                    // into the names.
                    page = 1;
                    devMode = DevMode.RenameOptions;
                }
                if (GUI.Button(new Rect(0, 100, 200, 50), "Copy"))
                {
                    // Builds a sibling path with "-copy" after the part before the first dot:
                    // "data1.uni" becomes "data1-copy.uni", "a.b.c" becomes "a-copy.b.c", and a
                    // name with no dot just gets "-copy". A failed copy is logged.
                    string[] splitName = files[choosenFile].Split('/', '\\');
                    string goal = string.Empty;
                    for (int i = 0; i < splitName.Length - 1; i++)
                    {
                        goal += splitName[i] + "/";
                    }
                    splitName = splitName[splitName.Length - 1].Split('.');
                    goal += splitName[0];
                    goal += "-copy";
                    if (splitName.Length >= 2)
                    {
                        goal += "." + string.Join(".", splitName, 1, splitName.Length - 1);
                    }
                    try
                    {
                        File.Copy(files[choosenFile], goal);
                    }
                    catch (System.Exception e)
                    {
                        Debug.LogError(e);
                    }
                    OnFileView();
                }
                if (GUI.Button(new Rect(0, 150, 150, 50), "Try Read"))
                {
                    try
                    {
                        reader = new StreamReader(files[choosenFile]);
                        List<string> lines = new List<string>();
                        while (!reader.EndOfStream)
                        {
                            string added = reader.ReadLine();
                            // Joins physical lines into one entry until a line containing "___" or
                            // "####", or the end of the file; "___" is the separator
                            // DebugController writes after each log record.
                            while (!added.Contains("___") && !added.Contains("####") && !reader.EndOfStream)
                            {
                                added += "\n" + reader.ReadLine();
                            }
                            lines.Add(added);
                        }
                        string[] push = new string[lines.Count];
                        for (int i = 0; i < lines.Count; i++)
                        {
                            push[i] = lines[i];
                        }
                        reader.Close();
                        devMode = DevMode.ReadFile;
                        PushLines(push);
                    }
                    catch (System.Exception e)
                    {
                        Debug.LogError(e);
                        OnFileView();
                    }
                }
                if (GUI.Button(new Rect(150, 150, 50, 50), "Err"))
                {
                    try
                    {
                        reader = new StreamReader(files[choosenFile]);
                        List<string> lines = new List<string>();
                        while (!reader.EndOfStream)
                        {
                            string added = reader.ReadLine();
                            // Keeps only records not of type Log. The "#TYPE:" line is joined with
                            // the type on the next line, and if that type does not contain "Log"
                            // the record is read up to its separator; Log records are skipped line
                            // by line.
                            if (added.Contains("TYPE:") && !added.Contains("Log"))
                            {
                                added += "\n" + reader.ReadLine();
                                if (!added.Contains("Log"))
                                {
                                    while (!added.Contains("___") && !added.Contains("####") && !reader.EndOfStream)
                                    {
                                        added += "\n" + reader.ReadLine();
                                    }
                                    lines.Add(added);
                                }
                            }
                        }
                        string[] push = new string[lines.Count];
                        for (int i = 0; i < lines.Count; i++)
                        {
                            push[i] = lines[i];
                        }
                        reader.Close();
                        // devMode is set before PushLines so the ReadFile case, not the closing
                        // rule, governs while the pages are read.
                        devMode = DevMode.ReadFile;
                        PushLines(push);
                    }
                    catch (System.Exception e)
                    {
                        Debug.LogError(e);
                        OnFileView();
                    }
                }
                if (GUI.Button(new Rect(0, 200, 200, 50), "Delete"))
                {
                    devMode = DevMode.ConfirmDelete;
                }
                break;
            case DevMode.RenameOptions:
                for (int i = 0; i < possibleNewNames.Length; i++)
                {
                    if (GUI.Button(new Rect(0, 50 + 30 * i, 200, 30), string.Format(possibleNewNames[i], page.ToString())))
                    {
                        string[] splitName = files[choosenFile].Split('/', '\\');
                        string goal = string.Empty;
                        for (int j = 0; j < splitName.Length - 1; j++)
                        {
                            goal += splitName[j] + "/";
                        }
                        splitName = splitName[splitName.Length - 1].Split('.');
                        // Names containing "...." get a timestamp in that place, with '/' and ':'
                        // replaced by '-'; e.g. "data{0}_....bup" splits into "data{0}_" and
                        // "bup", giving "data{0}_<timestamp>.bup".
                        if (possibleNewNames[i].Contains("...."))
                        {
                            splitName = possibleNewNames[i].Split(new string[] { "...." }, System.StringSplitOptions.None);
                            goal += splitName[0] + System.DateTime.Now.ToString().Replace('/', '-').Replace(':', '-') + "." + splitName[1];
                        }
                        else
                        {
                            goal += possibleNewNames[i];
                        }
                        try
                        {
                            // The {0} placeholder is filled with page, so with page 1
                            // "data{0}.uni" becomes "data1.uni".
                            File.Move(files[choosenFile], string.Format(goal, page.ToString()));
                        }
                        catch (System.Exception e)
                        {
                            Debug.LogError(e);
                        }
                        OnFileView();
                    }

                    if (GUI.Button(new Rect(0, 250, 50, 50), "<"))
                    {
                        page--;
                    }
                    if (GUI.Button(new Rect(150, 250, 50, 50), ">"))
                    {
                        page++;
                    }
                    GUI.Box(new Rect(50, 275, 100, 25), "#: " + page);
                }
                break;
            case DevMode.ConfirmDelete:
                if (GUI.Button(new Rect(50, 70, 100, 30), "Delete!"))
                {
                    try
                    {
                        File.Delete(files[choosenFile]);
                    }
                    catch (System.Exception e)
                    {
                        Debug.LogError(e);
                    }
                    OnFileView();
                }
                if (GUI.Button(new Rect(0, 100, 200, 50), "Cancel"))
                {
                    OnFileView();
                }
                break;
            case DevMode.ReadFile:
                // Once all read pages have been accepted, an empty interstitial is pushed so the
                // closing rule does not fire, and the view returns to the file list.
                if (MonoInjector<ViewController>.main.pendingInfos.Count == 0)
                {
                    MonoInjector<ViewController>.main.PushInterstitial(string.Empty);
                    OnFileView();
                }
                break;
        }
    }
}
