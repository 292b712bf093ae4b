/*
 * Persists game progress as three redundant binary save slots and restores the best of them. Save
 * gathers state from the main, music, text, cloud and cat controllers into a SaveGame2 and writes
 * it to a temporary ".nex" file per slot. It then promotes that file to the slot's ".uni" file
 * only if its total points exceed what the slot already holds. Load migrates an older single file
 * name, reads every slot through Open and applies any slot whose total beats the current one, so
 * the highest total wins. Open retries reads and can convert a RepositoryController.SaveGame into
 * a SaveGame2.
 */
using UnityEngine;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System;

public class DataController : MonoInjector<DataController>
{
    #region monobehaviour functions
    void Awake()
    {
        MonoInjector<DataController>.RegisterInjection(this);
    }
    #endregion
    /// <summary>
    /// Field set of one save; the arrays hold one entry per auto clicker, in autoClickers order.
    /// </summary>
    [Serializable]
    class SaveGame
    {
        public string version;

        public DateTime dateTime;
        public float musicVolume;
        public ScalableInt playerRBPoints;
        public ScalableInt totalPoints;

        public int fairyFlossCount;
        public float fairyFlossRespawnTime;

        public ScalableInt currentBoost;
        public float currentBoostLifespan;

        public int[] playersAutoClickerLevel;
        public ScalableInt[] playersAutoClickerCosts;
        public ScalableInt[] playersAutoClickerPriceIncrease;
        public decimal[] playersAutoClickerPriceIncreaseMultiply;

        public SaveGame()
        {

        }
    }
    /// <summary>
    /// Adds a first-run flag and the language. isFirst stays "true" only on a default object,
    /// because every written save sets it to "false"; Open and Load rely on this to tell real data
    /// from an empty fallback. The constructor sets totalPoints to zero so a default object
    /// compares as zero in Save and Load.
    /// </summary>
    [Serializable]
    class SaveGame2 : SaveGame
    {
        public string isFirst = "true";
        public string language = string.Empty;
        public SaveGame2()
        {
            totalPoints = ScalableInt.Set(0u);
        }
    }

    bool isSaving = false;
    /// <summary>
    /// Number of slots; file names run from data1 to data3.
    /// </summary>
    int saveGameCount = 3;
    public bool IsSaving()
    {
        return isSaving;
    }
    public void Save()
    {
        isSaving = true;
        // Nothing is written while the total is zero, so a fresh game never overwrites existing
        // slots.
        if (MonoInjector<MainController>.main.totalCollectedPoints > ScalableInt.Set(0u))
        {
            for (int i = 1; i <= saveGameCount; i++)
            {
                string path = "data" + i + ".nex";
                // Removed first because OpenOrCreate would reuse an existing file without
                // truncating it, leaving old trailing bytes.
                if (Exists(path))
                {
                    Delete(path);
                }
                Debug.Log("SAVE: Open " + Application.persistentDataPath + "/" + path);
                BinaryFormatter formatter = new BinaryFormatter();
                SaveGame2 toSave = new SaveGame2();
                FileStream file = File.Open(Application.persistentDataPath + "/" + path, FileMode.OpenOrCreate);
                try
                {
                    toSave.version = Application.version;
                    toSave.isFirst = "false";
                    toSave.language = MonoInjector<TextModel>.main.language;
                    toSave.dateTime = DateTime.Now;
                    toSave.musicVolume = MonoInjector<MusicController>.main.getVolume();
                    toSave.playerRBPoints = MonoInjector<MainController>.main.playerRBPoints;
                    toSave.totalPoints = MonoInjector<MainController>.main.totalCollectedPoints;

                    toSave.fairyFlossCount = MonoInjector<UnicloudController>.main.currentFairyFlossCount;
                    toSave.fairyFlossRespawnTime = MonoInjector<UnicloudController>.main.currentFairyFlossRespawnTime;

                    toSave.currentBoost = MonoInjector<MainController>.main.playerCurrentBoost;
                    toSave.currentBoostLifespan = MonoInjector<MainController>.main.playerBoostCurrentLifespan;

                    toSave.playersAutoClickerLevel = new int[MonoInjector<UnicatController>.main.autoClickers.Length];
                    toSave.playersAutoClickerCosts = new ScalableInt[MonoInjector<UnicatController>.main.autoClickers.Length];
                    toSave.playersAutoClickerPriceIncrease = new ScalableInt[MonoInjector<UnicatController>.main.autoClickers.Length];
                    toSave.playersAutoClickerPriceIncreaseMultiply = new decimal[MonoInjector<UnicatController>.main.autoClickers.Length];
                    for (int j = 0; j < MonoInjector<UnicatController>.main.autoClickers.Length; j++)
                    {
                        toSave.playersAutoClickerLevel[j] = MonoInjector<UnicatController>.main.autoClickers[j].getCurrentLevel();
                        toSave.playersAutoClickerCosts[j] = MonoInjector<UnicatController>.main.autoClickers[j].getPrice();
                        toSave.playersAutoClickerPriceIncrease[j] = MonoInjector<UnicatController>.main.autoClickers[j].getPriceIncrease();
                        toSave.playersAutoClickerPriceIncreaseMultiply[j] = MonoInjector<UnicatController>.main.autoClickers[j].getPriceIncreaseMultiply();
                    }
                    formatter.Serialize(file, toSave);
                }
                catch (Exception ex)
                {
                    // On failure the partial temporary file is closed and removed and this slot is
                    // skipped; the other slots are still written.
                    Debug.LogError(ex);
                    file.Close();
                    Delete(path);
                    continue;
                }
                file.Close();


                string finalpath = "data" + i + ".uni";
                // Open yields a default object with zero total when the slot file is missing or
                // unreadable, so with a positive current total the new file then replaces it.
                var saveGame2 = Open(finalpath);
                try
                {
                    // Promotes only when strictly higher: e.g. stored 500 and current 700 moves
                    // data1.nex over data1.uni, while stored 700 keeps the old file and discards
                    // the new one. File.Move does not overwrite, hence the Delete first.
                    if (saveGame2.totalPoints < MonoInjector<MainController>.main.totalCollectedPoints)
                    {
                        Delete(finalpath);
                        File.Move(Application.persistentDataPath + "/" + path, Application.persistentDataPath + "/" + finalpath);
                        Debug.Log("SAVE: Replaced data");
                    }
                    else
                    {
                        Delete(path);
                        Debug.Log("SAVE: Did not replace, old data persists");
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }


            }
        }

        isSaving = false;
    }

    public void Load()
    {
        // Moves a file under the older single-slot name into slot 1, unless slot 1 already exists.
        if (Exists("data.uni") && !Exists("data1.uni"))
        {
            Debug.LogWarning("Rename data.uni to data1.uni");
            File.Move(Application.persistentDataPath + "/data.uni", Application.persistentDataPath + "/data1.uni");
        }

        for (int i = 1; i <= saveGameCount; i++)
        {
            string path = "data" + i + ".uni";
            SaveGame2 saveGame2 = Open(path);
            try
            {
                // Set also overwrites totalCollectedPoints, so each later slot must beat the best
                // one so far; with totals 300, 500 and 400, slots 1 and 2 are applied and slot 3
                // is not.
                if (saveGame2.totalPoints > MonoInjector<MainController>.main.totalCollectedPoints)
                {
                    Set(saveGame2);
                }
                else if (i == saveGameCount && saveGame2.isFirst == "true" && MonoInjector<MainController>.main.totalCollectedPoints == ScalableInt.Set(0u))
                {
                    MonoInjector<MainController>.main.SetIsFirstSessionTrue();
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

    }
    /// <summary>
    /// Copies a save into the live controllers. The number of auto clickers may differ between the
    /// save and the game, so only the shorter length is restored, and each clicker's specialAbility
    /// is re-run with its level. CalculationOfBegin gets the save timestamp last, after all other
    /// state is in place.
    /// </summary>
    private void Set(SaveGame2 saveGame)
    {
        Debug.Log("Apply saveGame to data model");
        MonoInjector<MusicController>.main.setVolume(saveGame.musicVolume);
        MonoInjector<TextModel>.main.ChangeLanguage(saveGame.language);

        MonoInjector<MainController>.main.playerRBPoints = saveGame.playerRBPoints;
        MonoInjector<MainController>.main.totalCollectedPoints = saveGame.totalPoints;

        MonoInjector<UnicloudController>.main.currentFairyFlossCount = saveGame.fairyFlossCount;
        MonoInjector<UnicloudController>.main.currentFairyFlossRespawnTime = saveGame.fairyFlossRespawnTime;

        MonoInjector<MainController>.main.playerCurrentBoost = saveGame.currentBoost;
        MonoInjector<MainController>.main.playerBoostCurrentLifespan = saveGame.currentBoostLifespan;

        for (int i = 0; i < Math.Min(MonoInjector<UnicatController>.main.autoClickers.Length, saveGame.playersAutoClickerLevel.Length); i++)
        {
            MonoInjector<UnicatController>.main.autoClickers[i].SetData(
                saveGame.playersAutoClickerLevel[i],
                saveGame.playersAutoClickerCosts[i],
                saveGame.playersAutoClickerPriceIncrease[i],
                saveGame.playersAutoClickerPriceIncreaseMultiply[i]
            );
            MonoInjector<UnicatController>.main.autoClickers[i].specialAbility(saveGame.playersAutoClickerLevel[i]);
        }

        MonoInjector<MainController>.main.CalculationOfBegin(saveGame.dateTime);
    }
    /// <summary>
    /// Reads one slot and returns a default SaveGame2 when the file is missing or no attempt
    /// produces data. Up to three attempts are made. A result counts only if isFirst is "false" and
    /// total points are positive, and setting i to 100 ends the loop on success.
    /// </summary>
    SaveGame2 Open(string extension)
    {
        SaveGame2 toReturn = new SaveGame2();
        if (Exists(extension))
        {

            for (int i = 0; i < 3; i++)
            {
                Debug.Log("OPEN: Open " + Application.persistentDataPath + "/" + extension);
                BinaryFormatter formatter = new BinaryFormatter();
                FileStream file = File.Open(Application.persistentDataPath + "/" + extension, FileMode.Open);
                try
                {
                    SaveGame2 loaded = new SaveGame2();
                    try
                    {
                        loaded = formatter.Deserialize(file) as SaveGame2;
                    }
                    catch (Exception ex)
                    {
                        Debug.LogError(ex);
                    }
                    // Reached when deserialization succeeded with another type; an exception
                    // instead leaves the fresh default object, which the acceptance check below
                    // rejects.
                    if (loaded == null)
                    {
                        Debug.LogWarning("fallback to SaveGame (v. 31)");
                        loaded = new SaveGame2();
                        try
                        {
                            // The stream is reopened so the second read starts at the beginning of
                            // the file.
                            file.Close();
                            file = File.Open(Application.persistentDataPath + "/" + extension, FileMode.Open);
                            RepositoryController.SaveGame save = formatter.Deserialize(file) as RepositoryController.SaveGame;
                            // The older type has no language or first-run flag, so the first-run
                            // flag is marked false and the language is left empty.
                            loaded.isFirst = "false";
                            loaded.language = string.Empty;
                            loaded.version = save.version;
                            loaded.dateTime = save.dateTime;
                            loaded.musicVolume = save.musicVolume;
                            loaded.playerRBPoints = save.playerRBPoints;
                            loaded.totalPoints = save.totalPoints;

                            loaded.fairyFlossCount = save.fairyFlossCount;
                            loaded.fairyFlossRespawnTime = save.fairyFlossRespawnTime;

                            loaded.currentBoost = save.currentBoost;
                            loaded.currentBoostLifespan = save.currentBoostLifespan;

                            loaded.playersAutoClickerLevel = save.playersAutoClickerLevel;
                            loaded.playersAutoClickerCosts = save.playersAutoClickerCosts;
                            loaded.playersAutoClickerPriceIncrease = save.playersAutoClickerPriceIncrease;
                            loaded.playersAutoClickerPriceIncreaseMultiply = save.playersAutoClickerPriceIncreaseMultiply;
                            Debug.Log("fallback success");
                        }
                        catch (Exception e)
                        {
                            Debug.LogError(e);
                        }

                    }
                    if (loaded.isFirst == "false" && loaded.totalPoints > ScalableInt.Set(0u))
                    {
                        if (i > 0)
                        {
                            Debug.Log("OPEN: is iterating " + i);
                        }
                        toReturn = loaded;
                        i = 100;
                    }

                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }
                file.Close();
            }
        }
        return toReturn;
    }
    /// <summary>
    /// Exists and Delete take a file name relative to persistentDataPath.
    /// </summary>
    bool Exists(string extension)
    {
        return (File.Exists(Application.persistentDataPath + "/" + extension));
    }
    void Delete(string extension)
    {
        File.Delete(Application.persistentDataPath + "/" + extension);
    }
}
