/*
 * Keeps numbered backup copies of the player-prefs file (.dat) and of each player's profile (.sav)
 * under the Saves folder of Application.persistentDataPath. Every save writes a new file whose
 * number is one above the newest existing one, and every load tries the files newest first until
 * one deserializes. GetSortedSaveList is the shared step for all of these: it picks out the files
 * that belong to a base name, orders them by number, and deletes one old copy when there are too
 * many. IsParsedFileName and GetFileNumber do the filename parsing behind that list.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;

/// <summary>
/// Save backup utils
/// </summary>
public static class SaveBackupUtils {
    /// <summary>
    /// Reads the number after the last underscore, so "Save1_3.sav" with extension ".sav" gives
    /// "3". A name with no underscore has the base name and extension stripped first; whatever
    /// remains is handed to Utils.ToUInt.
    /// </summary>
    public static uint GetFileNumber(this string filename, string name, string extension) {
        string[] filenameToParse = filename.Split('_');
        string postNumber = string.Empty;
        if (filenameToParse.Length == 1) {
            postNumber = filename.Replace(name, string.Empty);
        } else {
            postNumber = filenameToParse[filenameToParse.Length - 1];
        }
        postNumber = postNumber.Replace(extension, string.Empty);
        return Utils.ToUInt(postNumber);
    }
    
    /// <summary>
    /// Returns matching file names newest first; an empty list means nothing on disk matched.
    /// </summary>
    public static List<string> GetSortedSaveList(string name, string extension, int maxSaveFiles = 5) {
        string savesDir = Application.persistentDataPath + "/Saves/";
        // The search pattern only filters by extension, so names are checked against the base name
        // on the next line.
        List<string> fileList = Directory.GetFiles(savesDir, "*" + extension).Select(x => Path.GetFileName(x)).ToList();
        List<string> parsedFilesList = fileList.FindAll(x => x.IsParsedFileName(name, extension));
        
        //no files found or parsed
        if (parsedFilesList.Count == 0) {
            return parsedFilesList;
        }
        
        //order
        parsedFilesList = parsedFilesList.OrderByDescending(x => x.GetFileNumber(name, extension)).ToList();
        
        //trim
        if (parsedFilesList.Count > maxSaveFiles) {
            // Only the single lowest-numbered file is deleted per call. For example, seven files
            // lose one here and still leave six on disk. Because each save calls this before
            // writing, the count shrinks by at most one per save.
            File.Delete(savesDir + parsedFilesList[parsedFilesList.Count - 1]);
        }
        
        return parsedFilesList;
    }
    
    public static void LoadLocalPlayerPrefsWithBackup() {
        string savesDir = Application.persistentDataPath + "/Saves/";
        
        // The list is newest first, so the loop below prefers the most recent backup and falls
        // back to older ones.
        List<string> playerPrefsList = GetSortedSaveList(SaveManager.MAIN_FILENAME, ".dat");
        
        Stream stream = null;
        
        bool shouldTryAgain = false;
        
        //start the party
        for (int i = 0; i < playerPrefsList.Count; i++) {
            
            string localFilePath = savesDir + playerPrefsList[i];
            
            try {
                stream = File.Open(localFilePath, FileMode.Open);
                BinaryFormatter bf1 = new BinaryFormatter();
                bf1.Binder = new VersionDeserializationBinder();
                Singleton<SaveManager>.Instance.LocalPlayerPrefs = (LocalPlayerPrefs)bf1.Deserialize(stream);
                stream.Close();
                // Reset on every pass so that a failure on an earlier file does not block a later
                // success.
                shouldTryAgain = false; //success!
            } catch {
                //binary serialization error / probably crashed during in save or file is missing for some reason
                //we don't care
                if (stream != null) {
                    stream.Close();
                }
                // Any failure to open or deserialize moves on to the next older file instead of
                // aborting the load.
                shouldTryAgain = true;
            }
            
            if (!shouldTryAgain) {
                return;
            }
        }
        
        //deserialization attempt didn't work, or file is missing (first load)
        //lets create a new profile
        Singleton<SaveManager>.Instance.LocalPlayerPrefs = new LocalPlayerPrefs();
        // Reached when the list was empty or every file failed. A fresh default object is stored
        // and then written.
        Singleton<SaveManager>.Instance.SaveLocalPlayerPrefs();
    }
    
    public static void SaveLocalPlayerPrefsWithBackup() { 
        string savesDir = Application.persistentDataPath + "/Saves/";
        string playerPrefsFilenameWithoutNumber = SaveManager.MAIN_FILENAME + ".dat";
        
        List<string> playerPrefsFilesList = GetSortedSaveList(SaveManager.MAIN_FILENAME, ".dat");
        if (playerPrefsFilesList.Count  > 0) {
            // The newest name, such as "X_4.dat", fixes the next number, which would be 5.
            playerPrefsFilenameWithoutNumber = playerPrefsFilesList[0];
        }
        
        // With no existing files, the unnumbered base name is parsed instead, and the result gets
        // one added.
        uint lastNumber = playerPrefsFilenameWithoutNumber.GetFileNumber(SaveManager.MAIN_FILENAME, ".dat") + 1;
        string playerPrefsFilename = savesDir + SaveManager.MAIN_FILENAME + "_" + lastNumber + ".dat";
        
        // FileMode.Create writes a brand-new numbered file and leaves the older backups untouched.
        using (Stream stream = File.Open(playerPrefsFilename, FileMode.Create)) {
            BinaryFormatter bf1 = new BinaryFormatter();
            bf1.Binder = new VersionDeserializationBinder();
            bf1.Serialize(stream, Singleton<SaveManager>.Instance.LocalPlayerPrefs);
        }
    }
    
    public static void LoadProfileWithBackup() {
        string savesDir = Application.persistentDataPath + "/Saves/";
        
        // The backups belong to whichever player name is current, so each player keeps a separate
        // numbered chain.
        List<string> saveList = GetSortedSaveList(
            Singleton<SaveManager>.Instance.LocalPlayerPrefs.CurrentPlayer, ".sav");
        
        Stream stream = null;
        
        bool shouldTryAgain = false;
        
        //start the party
        for (int i = 0; i < saveList.Count; i++) {
            
            string localFilePath = savesDir + saveList[i];
            
            try {
                stream = File.Open(localFilePath, FileMode.Open);
                BinaryFormatter bf1 = new BinaryFormatter();
                bf1.Binder = new VersionDeserializationBinder();
                Singleton<SaveManager>.Instance.ProfileData = (SaveData)bf1.Deserialize(stream);
                stream.Close();
                shouldTryAgain = false; //success!
            } catch {
                //binary serialization error / probably crashed during in save or file is missing for some reason
                //we don't care
                if (stream != null) {
                    stream.Close();
                }
                shouldTryAgain = true;
            }
            
            if (!shouldTryAgain) {
                Debug.Log("Loading profile: " + saveList[i]);
                return;
            }
        }
        
        //profile load attempt didn't work, or both files are missing (first load)
        //lets create a new profile
        Singleton<SaveManager>.Instance.ProfileData = Singleton<SaveManager>.Instance.CreateNewProfile();
        // The new profile is written at once, so the next load finds a file.
        SaveProfileWithBackup();
    }
    
    public static void SaveProfileWithBackup() {
        
        string savesDir = Application.persistentDataPath + "/Saves/";
        string saveFilenameWithoutNumber = Singleton<SaveManager>.Instance.LocalPlayerPrefs.CurrentPlayer + ".sav";
                    
        List<string> profileFilesList = GetSortedSaveList(
            Singleton<SaveManager>.Instance.LocalPlayerPrefs.CurrentPlayer, ".sav");
        
        if (profileFilesList.Count  > 0) {
            saveFilenameWithoutNumber = profileFilesList[0];
        }
        
        /*
        Save1.sav
        Save1_1.sav
        Save1_2.sav
        Save1_3.sav
        Save1_4.sav
        
        savenames get incremented
        */
        
        uint lastNumber = saveFilenameWithoutNumber.GetFileNumber(
            Singleton<SaveManager>.Instance.LocalPlayerPrefs.CurrentPlayer, ".sav") + 1;
            
        // The number always increases, as in Save1_4.sav becoming Save1_5.sav, so the older files
        // stay as fallbacks for LoadProfileWithBackup.
        string saveFilename = savesDir + 
            Singleton<SaveManager>.Instance.LocalPlayerPrefs.CurrentPlayer + "_" + lastNumber + ".sav";
        
        using (Stream stream = File.Open(saveFilename, FileMode.Create)) {
            BinaryFormatter bf = new BinaryFormatter();
            bf.Binder = new VersionDeserializationBinder();
            bf.Serialize(stream, Singleton<SaveManager>.Instance.ProfileData);
        }
    }
    
    /// <summary>
    /// Deletes all save files of the given profile, including the numbered backups.
    /// </summary>
    public static void DeleteProfileWithBackup(string name) {
        string savesDir = Application.persistentDataPath + "/Saves/";
        
        // This call can itself delete the oldest file before the loop runs, and the File.Exists
        // check below covers that case.
        List<string> profileFilesList = GetSortedSaveList(name, ".sav");
        for (int i = 0; i < profileFilesList.Count; i++) {
            string localFilePath = savesDir + profileFilesList[i];
            try {
                if (File.Exists(localFilePath)) {
                    File.Delete(localFilePath);
                }
            } catch (Exception ex) {
                // A failure on one file is logged and the loop goes on to the remaining files.
                Debug.LogException(ex);
            }
        }
    }
    
    public static bool IsParsedFileName(this string filename, string name, string extension) {
        string[] filenameToParse = filename.Split('_');
        if (filenameToParse.Length == 1) {
            // With no underscore, only an exact "name + extension" file matches.
            return filename.Replace(extension, string.Empty) == name;
        }
        // Compares the part before the last underscore, so "Save1_3.sav" matches "Save1" but
        // "Save10_3.sav" does not.
        return filename.Substring(0, filename.LastIndexOf('_')) == name;
    }
}
