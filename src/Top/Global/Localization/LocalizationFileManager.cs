/*
 * Maps each language to a CSV TextAsset loaded from Resources and turns it into key-to-translation
 * dictionaries. InitLocalizationFiles caches the assets that exist, and FillLanguageDictionary
 * parses one cached asset on demand. RefreshLocalizationFiles reloads every language, merges in a
 * key list and writes the result back as a CSV file under the project's Resources folder. Each
 * line holds a key and a translation separated by the first ';', the format that ParseCSVToDict
 * reads and ParseDictToCSV writes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Brarorix.Top.Global.Localization
{
    public class LocalizationFileManager
    {
        /// <summary>
        /// Appended to the language name to form the resource name, e.g. En gives
        /// "EnLocalizationFile".
        /// </summary>
        private const string LocalizationFilePrefix = "LocalizationFile";
        private const string LocalizationFileExtension = ".csv";
        /// <summary>
        /// Relative path, so SaveLocalizationFile writes relative to the process's current
        /// directory.
        /// </summary>
        private const string LocalizationFilesSavePath = "Assets/Brarorix/Top/Global/Localization/Resources/";

        /// <summary>
        /// Holds only languages whose asset was found at init; it backs AvaibleLanguages and
        /// FillLanguageDictionary.
        /// </summary>
        private readonly Dictionary<LanguageType, TextAsset> files = new Dictionary<LanguageType, TextAsset>();

        public LanguageType[] AvaibleLanguages => files.Keys.ToArray();
        
        //Call once from LocalizationManager. Loads all files
        //Doesn`t reads txt file. Read only when needs dictionary wiht translations to avoid extra memory consuming 
        public void InitLocalizationFiles()
        {
            var languageTypes = Enum.GetValues(typeof(LanguageType));
            foreach (LanguageType languageType in languageTypes)
            {
                // None is not a real language, and skipping keys already present lets a repeated
                // call run without Add throwing on duplicates.
                if (languageType == LanguageType.None || files.ContainsKey(languageType))
                {
                    continue;
                }

                var localizationFile = LoadLocalizationFile(languageType);
                // Languages with no asset in Resources are left out, so they never appear in
                // AvaibleLanguages.
                if (localizationFile != null)
                {
                    files.Add(languageType, localizationFile);
                }
            }
        }

        //Fills `dictForFill` with translations from localization file of chosen language type
        public void FillLanguageDictionary(LanguageType languageType, Dictionary<string, string> dictForFill)
        {
            TextAsset localizationFile;
            // Only languages cached by InitLocalizationFiles can be filled; calling before it, or
            // for a language without a file, throws.
            if (!files.TryGetValue(languageType, out localizationFile))
            {
                throw new Exception($"Localization file for '{languageType}' not find");
            }

            foreach (var keyPair in ParseCSVToDict(localizationFile.text))
            {
                // Add throws on a key already in dictForFill, so the caller must pass an emptied
                // dictionary, as ChangeLanguage does.
                dictForFill.Add(keyPair.Key, keyPair.Value);
            }
        }
        
        //Refresh links and translations in localization files. Adds empty translations for missing keys.
        //deleteUnusedKeys - if set, will delete translation from files, that are not linked with any key 
        //May work really slowly, call only during debug 
        public void RefreshLocalizationFiles(string[] allKeys, bool deleteUnusedKeys)
        {
            foreach (LanguageType languageType in Enum.GetValues(typeof(LanguageType)))
            {
                if (languageType == LanguageType.None)
                {
                    continue;
                }
                
                // Loads from Resources again instead of using the cache, and a missing asset is
                // treated as an empty file, so a new file is written for that language.
                var localizationFile = LoadLocalizationFile(languageType);
                var fileText = localizationFile == null ? string.Empty : localizationFile.text;

                var keyTranslationDict = ParseCSVToDict(fileText);
                // Starts as every key in the file; each key found in allKeys is struck off,
                // leaving only keys that no caller asked for.
                var unusedKeys = keyTranslationDict.Keys.ToList();

                for (var i = 0; i < allKeys.Length; i++)
                {
                    var localizationKey = allKeys[i];

                    if (!keyTranslationDict.ContainsKey(localizationKey))
                    {
                        // New keys get an empty translation, written as "key;" for translators to
                        // fill in.
                        keyTranslationDict.Add(localizationKey, string.Empty);
                    }

                    if (unusedKeys.Contains(localizationKey))
                    {
                        unusedKeys.Remove(localizationKey);
                    }
                }

                // With deleteUnusedKeys false, keys absent from allKeys are kept, so the file only
                // grows.
                if (deleteUnusedKeys)
                {
                    for (var i = 0; i < unusedKeys.Count; i++)
                    {
                        var unusedKey = unusedKeys[i];
                        keyTranslationDict.Remove(unusedKey);
                    }
                }

                // The whole file is rewritten in the dictionary's enumeration order.
                fileText = ParseDictToCSV(keyTranslationDict);
                SaveLocalizationFile(languageType, fileText);
            }
        }

        //Creates key value dictionary from string text of csv file
        private Dictionary<string, string> ParseCSVToDict(string csvFile)
        {
            var resultDict = new Dictionary<string, string>();
            //split file to groups, each starting from new line and with own key
            var lines = csvFile.Split('\n');
            foreach (var line in lines)
            {
                // Blank lines are skipped; only ' ' counts as blank here, as in
                // StringIsWhiteSpaces.
                if (string.IsNullOrEmpty(line) || LocalizationUtils.StringIsWhiteSpaces(line))
                {
                    continue;
                }

                //split group to key and translation
                var keyAndTranslation = line.Split(new[] { ';' }, 2);
                // The split limit of 2 cuts at the first ';' only, so "greet;a;b" gives key
                // "greet" and translation "a;b"; a line without ';' gets an empty translation.
                var key = keyAndTranslation[0];
                var translation = keyAndTranslation.Length > 1 ? keyAndTranslation[1] : string.Empty;

                // A key repeated within one file throws rather than overwriting the first entry.
                if (resultDict.ContainsKey(key))
                {
                    throw new Exception($"Found duplicate key: '{key}.'");
                }

                resultDict.Add(key, translation);
            }

            return resultDict;
        }

        private string ParseDictToCSV(Dictionary<string, string> dict)
        {
            var stringBuilder = new StringBuilder();
            foreach (var keyPair in dict)
            {
                // One "key;value" line per pair, ending in '\n', the format ParseCSVToDict reads
                // back.
                stringBuilder.Append(keyPair.Key).Append(";").Append(keyPair.Value).Append("\n");
            }

            return stringBuilder.ToString();
        }

        private TextAsset LoadLocalizationFile(LanguageType languageType)
        {
            // Resources.Load takes no extension, so LanguageType.Ru loads the text asset named
            // "RuLocalizationFile" and yields null if none exists.
            return Resources.Load<TextAsset>(languageType + LocalizationFilePrefix);
        }

        //Saves current translations in text file
        private void SaveLocalizationFile(LanguageType languageType, string localizationString)
        {
            // Builds the same name as LoadLocalizationFile plus ".csv", overwriting any existing
            // file.
            var sw = new StreamWriter($"{LocalizationFilesSavePath}{languageType}LocalizationFile.csv");
            sw.Write(localizationString);
            sw.Flush();
            sw.Close();
        }
    }
}
