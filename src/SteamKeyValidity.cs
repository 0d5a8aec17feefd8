/*
 * Checks typed keys against a list kept in StreamingAssets. On Awake, LoadKeys turns a Data.txt
 * list into a binary Data.rgd file when only the text file exists, deletes the text file, and then
 * deserializes Data.rgd into data. CheckKey retries loading when no keys are present. It rejects
 * input that is not three five-character groups joined by dashes. Otherwise it reports Valid when
 * a stored entry contains both the first and third groups.
 */
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

public class SteamKeyValidity : MonoBehaviour
{
    private SteamKeyRGD data;
    private string path;

    private void Awake()
    {
        path = Application.streamingAssetsPath + "/Data";
        LoadKeys();
    }

    /// <summary>
    /// Checks if key is a match to our rules
    /// </summary>
    /// <param name="inputKey"></param>
    public SteamKeyResult CheckKey(string inputKey)
    {
        // The reload is tried again here, but this call still reports NoKeysAvailable even if the
        // reload succeeds.
        if(data == null || data.allKeys == null || data.allKeys.Count == 0) { LoadKeys(); return SteamKeyResult.NoKeysAvailable; }

        // 17 is three groups of 5 plus two dashes, as in ABCDE-FGHIJ-KLMNO.
        if(inputKey.Length != 17) { return SteamKeyResult.WrongFormat; }

        string[] split = inputKey.Split('-');

        // The length test alone accepts misplaced dashes, so the split groups are checked too.
        if (!LooksLikeSteamKey(split)) { return SteamKeyResult.WrongFormat; }

        foreach(string key in data.allKeys)
        {
            // Only the first and third groups are compared, case-insensitively, and the middle
            // group is ignored. A stored entry ABCDE_KLMNO matches input abcde-ZZZZZ-klmno.
            if (key.Contains(split[0], System.StringComparison.OrdinalIgnoreCase) && key.Contains(split[2], System.StringComparison.OrdinalIgnoreCase))
            {
                return SteamKeyResult.Valid;
            }
        }

        return SteamKeyResult.NoMatch;
    }

    private bool LooksLikeSteamKey(string[] keySplit)
    {
        if(keySplit.Length != 3) { return false; }

        for(int i = 0; i < keySplit.Length; i++) { if(keySplit[i].Length != 5) { return false; } }

        return true;
    }

    /// <summary>
    /// Create new rgd file
    /// </summary>
    private void CreateKeyRGD()
    {
        data = new SteamKeyRGD();

        StreamReader reader = new StreamReader(path + ".txt");

        string line = string.Empty;
        while (!reader.EndOfStream)
        {
            line = reader.ReadLine();
            string[] lineSplit = line.Split('-');
            // Keys are stored as first group, underscore, third group; lines not in the
            // three-group format are skipped.
            if (LooksLikeSteamKey(lineSplit)) { data.allKeys.Add(lineSplit[0] + "_" + lineSplit[2]); }
        }

        reader.Close();
        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = File.Create(path + ".rgd");
        bf.Serialize(file, data);

        file.Close();
    }

    private void LoadKeyRGD()
    {
        BinaryFormatter bf = new BinaryFormatter();
        // Only reached after File.Exists reported the file, since File.Open with FileMode.Open
        // fails on a missing file.
        FileStream file = File.Open(path + ".rgd", FileMode.Open);

        try
        {
            data = (SteamKeyRGD)bf.Deserialize(file);
        }
        catch(System.Exception x)
        {
            // On a failed read the exception is logged and data keeps its earlier value, which is
            // null on the first load.
            Debug.Log(x);
            file.Close();
        }
        
        file.Close();
    }

    private void LoadKeys()
    {
        bool foundTxT = File.Exists(path + ".txt");
        bool foundRGD = File.Exists(path + ".rgd");

        // If we don't have a RGD file, but we have a key txt file. We convert it to RGD version and delete txt version
        if(foundTxT && !foundRGD)
        {
            CreateKeyRGD();
            // Delete file
            File.Delete(path + ".txt");
            // Refreshed so the newly written file is loaded straight away.
            foundRGD = File.Exists(path + ".rgd");
        }

        if(foundRGD) { LoadKeyRGD(); }
    }
}
