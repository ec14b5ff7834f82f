/*
 * Resolves the words of a number sentence to audio clip locations for one language, then loads and
 * unloads those clips. InitializeLanguage must run and be awaited first. It reads per-folder name
 * lists from Addressables into the string-array fields and groups the NOOMS clips by number, and
 * every later lookup searches those arrays. HasAudioClipForNumber writes the chosen path into each
 * NumberInfo. LoadAudioClipsForSentence then loads every distinct path, from Addressables or the
 * web, into the playback data's two dictionaries, and UnloadSentenceAudioClips frees them again.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Networking;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceLocations;

namespace VALROVIA.NumberSentenceToSpeech
{
    public class NumberSentenceAudioClipProvider : INumberSentenceAudioClipProvider
    {
        /// <summary>
        /// Name lists read by LoadFolderIndex, one entry per line of a folder's index file. Lookups
        /// match entries exactly with Array.IndexOf, so spacing and case must agree with the
        /// tentative names built below.
        /// </summary>
        private string[] baseFiles;
        private string[] winFiles, liaisonFiles, mathOperationFiles, noomsVoiceFiles, timeOfDayFiles;
        private string[] sharedSfxFiles;
        private string resourcesDir;

        /// <summary>
        /// Slot i holds the full paths of the NOOMS clips for number i, so only numbers 0 to 10
        /// fit.
        /// </summary>
        private List<string>[] noomVoicesPerNumber = new List<string>[11];

        /// <summary>
        /// The region suffixes are empty strings when the culture has no alternative.
        /// </summary>
        private string twoLetterISOLanguageName, languageRegion1, languageRegion2;


        /// <summary>
        /// Returns the two-letter language code. If the requested language has no BASE list, it
        /// loads English and then throws, so a caller that catches InitializeLanguageException is
        /// left with a usable English setup.
        /// </summary>
        public async UniTask<string> InitializeLanguage(CultureInfo culture)
        {
            await LoadFileLists(culture);

            // Only the BASE list decides whether a language is present; other folders may be empty
            // without triggering the fallback.
            if (baseFiles.Length == 0)
            {
                await LoadFileLists(new CultureInfo("en", false));
                throw new InitializeLanguageException($"no language resources found for language with culture:{culture}. Defaulting to english");
            }

            return twoLetterISOLanguageName;
        }

        private async UniTask<string> LoadFileLists(CultureInfo culture)
        {
            // Every field is overwritten on each call, so the English fallback fully replaces the
            // failed language's state.
            twoLetterISOLanguageName = culture.TwoLetterISOLanguageName;
            languageRegion1 = GetLanguageAlternative1(culture);
            languageRegion2 = GetLanguageAlternative2(culture);

            resourcesDir = "Sound/Numbers/" + twoLetterISOLanguageName;

            baseFiles = await LoadFolderIndex(resourcesDir + "/BASE");
            winFiles = await LoadFolderIndex(resourcesDir + "/WIN");
            liaisonFiles = await LoadFolderIndex(resourcesDir + "/LIAISON");
            mathOperationFiles = await LoadFolderIndex(resourcesDir + "/MATH");
            noomsVoiceFiles = await LoadFolderIndex(resourcesDir + "/NOOMS");
            timeOfDayFiles = await LoadFolderIndex(resourcesDir + "/TIME");
            // The shared list sits outside the language folder, so it is the same for every
            // language.
            sharedSfxFiles = await LoadFolderIndex("Sound/Numbers/int");

            // This must follow the NOOMS load, because the grouping reads noomsVoiceFiles.
            FillNoomVoicesPerNumber();

            return twoLetterISOLanguageName;
        }

        /// <summary>
        /// Maps a full culture name to the first suffix tried in lookups; any other culture gives
        /// an empty string. isRiksmal defaults to false, so nb-NO gets the same suffix as nn-NO
        /// unless a caller passes true.
        /// </summary>
        private string GetLanguageAlternative1(CultureInfo culture, bool isRiksmal = false)
        {
            switch (culture.Name)
            {
                case "fr-BE": return "B";
                case "fr-CH": return "S";
                case "nb-NO": if (!isRiksmal) return "ALT"; break;
                case "nn-NO": return "ALT";
            }

            return string.Empty;
        }

        private string GetLanguageAlternative2(CultureInfo culture)
        {
            // Only fr-CH has a second suffix, which is tried after the first.
            if (culture.Name == "fr-CH") return "B";

            return string.Empty;

        }

        public bool HasAudioClipForNumber(NumberInfo numberInfo, NumberSentenceToSpeechConfig.SupportedLanguage currentLanguageConfig)
        {
            // An integer name above 100 under AddressablePlusWeb is given a web address built from
            // the language code and the name. It returns true without checking that the file
            // exists, and names that fail to parse or are 100 or less use the local lookup.
            if (int.TryParse(numberInfo.Name, out int nameInt) && nameInt > 100 && currentLanguageConfig.AssetsSource == NumberSentenceToSpeechConfig.LanguageAssetsSource.AddressablePlusWeb)
            {
                numberInfo.Path = "https://audio-files.example/App/family/audios/" + twoLetterISOLanguageName + "/" + numberInfo.Name;
                return true;
            }
            return HasResourceOrAddressableForNumber(numberInfo);
        }

        public void UnloadSentenceAudioClips(NumberSentencePlaybackData sentencePlaybackData)
        {
            // Web clips come from the download handler and are destroyed, while addressable clips
            // are released, so each set is freed the way it was created.
            foreach (var kvp in sentencePlaybackData.LoadedWebAudio)
            {
                UnityEngine.Object.Destroy(kvp.Value);
            }
            sentencePlaybackData.LoadedWebAudio.Clear();
            foreach (var kvp in sentencePlaybackData.LoadedAddressableAudio)
            {
                UnloadAudioClip(kvp.Value);
            }
            sentencePlaybackData.LoadedAddressableAudio.Clear();
            // After this call the token source is disposed and the word list is empty, so the
            // playback data needs a new token source and new words before reuse.
            sentencePlaybackData.PlaybackCancellationTokenSource.Dispose();
            sentencePlaybackData.Words.Clear();
            sentencePlaybackData.AudioSource = null;
        }

        public void UnloadAudioClip(AudioClip loadedAudioClip)
        {
            // Releases the Addressables handle that LoadAudioClip leaves open on success; call it
            // once per loaded clip.
            Addressables.Release(loadedAudioClip);
        }

        public async UniTask<NumberSentencePlaybackData> LoadAudioClipsForSentence(NumberSentencePlaybackData playbackData)
        {
            // The loads start together and are awaited as a group rather than one after another.
            var awaiters = new List<UniTask<AudioClip>>();

            foreach (NumberInfo numberInfo in playbackData.Words)
            {
                // A word without a path is only logged and skipped, so the rest of the sentence
                // still loads.
                if (numberInfo.Path == null)
                {
                    Debug.LogError($"No PATH found for NumberInfo with name {numberInfo.Name}");
                }
                else if (!playbackData.LoadedAddressableAudio.ContainsKey(numberInfo.Path) && !playbackData.LoadedWebAudio.ContainsKey(numberInfo.Path))
                {
                    // The word's IsWebAsset flag, not the path, decides which loader handles it.
                    if (numberInfo.IsWebAsset)
                    {
                        awaiters.Add(LoadWebAudio(numberInfo, playbackData));
                    }
                    else
                    {
                        awaiters.Add(LoadAudioClipResourceOrAddressable(numberInfo, playbackData));
                    }
                }

            }
            // If any load throws, WhenAll rethrows the exception to the caller.
            await UniTask.WhenAll(awaiters);
            return playbackData;
        }

        private bool HasResourceOrAddressableForNumber(NumberInfo numberInfo)
        {
            // WAIT is accepted without a path being set.
            if (numberInfo.Name == "WAIT")
                return true;

            if (mathOperationFiles == null)
                Debug.LogError("language not initialized or StartLanguage() called without await so the initialization is still in progress");

            // MATH and shared names are checked first, so a name found there ignores Option and
            // the region suffixes.
            if (Array.IndexOf(mathOperationFiles, numberInfo.Name) != -1)
            {
                numberInfo.Path = resourcesDir + "/MATH/" + numberInfo.Name;
                return true;
            }

            if (Array.IndexOf(sharedSfxFiles, numberInfo.Name) != -1)
            {
                numberInfo.Path = "Sound/Numbers/int/" + numberInfo.Name;
                return true;
            }

            string tentativeName;

            // Only the WIN and LIAISON options try the suffixed names; every other option goes
            // straight to the BASE lookups below.
            if (numberInfo.Option == Option.WIN || numberInfo.Option == Option.LIAISON)
            {
                string[] possibleFiles = numberInfo.Option switch {
                    Option.WIN => winFiles,
                    Option.LIAISON => liaisonFiles,
                    Option.MATH => winFiles,
                    Option.TIME => timeOfDayFiles,
                    _ => winFiles,
                };

                // name _ region alternative _ option
                tentativeName = numberInfo.Name + " " + languageRegion1 + " " + numberInfo.Option;
                // For fr-CH, name 70 and WIN, this tries "70 S WIN", then "70 B WIN", then "70
                // WIN". With an empty suffix the first two tries contain a double space.
                if (Array.IndexOf(possibleFiles, tentativeName) != -1)
                {
                    numberInfo.Path = $"{resourcesDir}/{numberInfo.Option}/{tentativeName}";
                    return true;
                }

                // name _ region alternative _ option
                tentativeName = numberInfo.Name + " " + languageRegion2 + " " + numberInfo.Option;
                if (Array.IndexOf(possibleFiles, tentativeName) != -1)
                {
                    numberInfo.Path = $"{resourcesDir}/{numberInfo.Option}/{tentativeName}";
                    return true;
                }

                tentativeName = numberInfo.Name + " " + numberInfo.Option;
                if (Array.IndexOf(possibleFiles, tentativeName) != -1)
                {
                    numberInfo.Path = $"{resourcesDir}/{numberInfo.Option}/{tentativeName}";
                    return true;
                }
            }

            // name _ region alternative
            tentativeName = numberInfo.Name + " " + languageRegion1;
            // For fr-CH and name 70, BASE is searched for "70 S", then "70 B", then "70". With no
            // region the first two tries are "70 " with a trailing space.
            if (Array.IndexOf(baseFiles, tentativeName) != -1)
            {
                numberInfo.Path = $"{resourcesDir}/BASE/{tentativeName}";
                return true;
            }

            // name _ region alternative
            tentativeName = numberInfo.Name + " " + languageRegion2;
            if (Array.IndexOf(baseFiles, tentativeName) != -1)
            {
                numberInfo.Path = $"{resourcesDir}/BASE/{tentativeName}";
                return true;
            }

            tentativeName = numberInfo.Name;
            if (Array.IndexOf(baseFiles, tentativeName) != -1)
            {
                numberInfo.Path = $"{resourcesDir}/BASE/{tentativeName}";
                return true;
            }

            // When no name matches, the path stays unchanged and the caller learns that no clip
            // exists.
            return false;
        }

        public List<string> GetNoomsReactionsResoucePaths(int whichNum)
        {
            // whichNum must lie between 0 and 10, or the array index throws. The stored list
            // itself is returned, so changes made by a caller persist.
            return noomVoicesPerNumber[whichNum];
        }

        public List<string> GetTutorialVoiceoverResourcePaths()
        {
            //hardcoded so we don't need to expose Options for just this
            List<string> voiceovers = new List<string>();
            // These paths are not checked against any index; they fail only when loaded.
            voiceovers.Add(resourcesDir + "/WORDS/SLICE THE NOOM WITH YOUR FINGER");
            voiceovers.Add(resourcesDir + "/WORDS/THE NOOM IS HUNGRY");
            voiceovers.Add(resourcesDir + "/WORDS/TRADE COINS FOR THIS PRIZE");
            voiceovers.Add(resourcesDir + "/WORDS/YOU NEED MORE COINS TO SELECT THIS PRIZE");
            return voiceovers;
        }

        private void FillNoomVoicesPerNumber()
        {
            // Fresh lists are made on each call so a re-initialization drops the previous
            // language's paths.
            for (int i = 0; i < noomVoicesPerNumber.Length; i++)
            {
                noomVoicesPerNumber[i] = new List<string>();
            }

            for (int i = 0; i < noomsVoiceFiles.Length; i++)
            {
                // Characters 5 and 6 of the file name give the number, so a name with "07" there
                // goes to slot 7. A shorter name, or one without two digits there, throws.
                int whichNum = int.Parse(noomsVoiceFiles[i].Substring(5, 2));
                noomVoicesPerNumber[whichNum].Add("Sound/Numbers/" + twoLetterISOLanguageName + "/NOOMS/" + noomsVoiceFiles[i]);
            }
        }

        private async UniTask<string[]> LoadFolderIndex(string directoryName)
        {
            // Each folder is described by a single text asset stored under the key
            // "<folder>/List".
            AsyncOperationHandle<IList<IResourceLocation>> locationsHandle = Addressables.LoadResourceLocationsAsync(directoryName + "/List");
            await locationsHandle.Task;
            if (locationsHandle.Status == AsyncOperationStatus.Succeeded)
            {
                // A missing index gives an empty list rather than an error, which
                // InitializeLanguage relies on to detect a missing language.
                if (locationsHandle.Result.Count == 0)
                {
                    Addressables.Release(locationsHandle);
                    return new string[0];
                }
                if (locationsHandle.Result.Count > 1)
                {
                    Debug.Log("Warning: more than 1 resource with path:" + directoryName + ". Using the first one of the list");
                }
            }
            else
            {
                Addressables.Release(locationsHandle);
                return new string[0];
            }

            // The locations handle is released only after the asset load finishes, because
            // Result[0] is read from it.
            AsyncOperationHandle indexFileLoadHandle = Addressables.LoadAssetAsync<TextAsset>(locationsHandle.Result[0]);
            await indexFileLoadHandle.Task;
            Addressables.Release(locationsHandle);
            if (indexFileLoadHandle.Status == AsyncOperationStatus.Succeeded)
            {
                // Splitting on both '\n' and '\r' with empty entries removed turns "1\r\n2\n" into
                // ["1","2"].
                string[] result = (indexFileLoadHandle.Result as TextAsset).text.Split(new[] { '\n', '\r' },
                    StringSplitOptions.RemoveEmptyEntries);
                Addressables.Release(indexFileLoadHandle);
                return result;
            }
            Addressables.Release(indexFileLoadHandle);
            return new string[0];
        }

        public async UniTask<AudioClip> LoadAudioClip(string path)
        {
            // Checking locations first turns an unknown key into an AudioClipLoadException instead
            // of a failed asset load.
            AsyncOperationHandle<IList<IResourceLocation>> locationsHandle = Addressables.LoadResourceLocationsAsync(path);
            await locationsHandle;
            if (locationsHandle.Status == AsyncOperationStatus.Succeeded)
            {
                if (locationsHandle.Result.Count == 0)
                {
                    Addressables.Release(locationsHandle);
                    throw new AudioClipLoadException("no resource with that name:" + path);
                }
                if (locationsHandle.Result.Count > 1)
                {
                    Debug.Log("Warning: more than 1 resource with path:" + path + ". Using the first one of the list");
                }
            }
            else
            {
                Addressables.Release(locationsHandle);
                throw new AudioClipLoadException("failed to check addressable availabilty by name" + path);
            }

            // On success the asset handle is kept open; the returned clip stays loaded until
            // UnloadAudioClip releases it.
            AsyncOperationHandle assetLoadHandle = Addressables.LoadAssetAsync<AudioClip>(locationsHandle.Result[0]);
            await assetLoadHandle.Task;
            Addressables.Release(locationsHandle);
            if (assetLoadHandle.Status == AsyncOperationStatus.Succeeded)
            {
                AudioClip result = assetLoadHandle.Result as AudioClip;
                return result;
            }
            Addressables.Release(assetLoadHandle);
            throw new AudioClipLoadException("failed to load AudioClip:" + path);
        }

        private async UniTask<AudioClip> LoadAudioClipResourceOrAddressable(NumberInfo numberInfo, NumberSentencePlaybackData playbackData)
        {
            //check if second load is pending by checking if a null audio is enlisted
            if (playbackData.LoadedAddressableAudio.ContainsKey(numberInfo.Path))
            {
                // A null value here means the same path is still loading, and the caller gets null
                // instead of waiting.
                return playbackData.LoadedAddressableAudio[numberInfo.Path];
            }
            //add key without value
            playbackData.LoadedAddressableAudio.Add(numberInfo.Path, null);


            // The placeholder key is added before this first await, so the caller's ContainsKey
            // check skips a later word with the same path. Each distinct path is therefore loaded
            // once per sentence.
            AudioClip clip = await LoadAudioClip(numberInfo.Path);

            // add or update value
            playbackData.LoadedAddressableAudio[numberInfo.Path] = clip;

            return clip;
        }

        private async UniTask<AudioClip> LoadWebAudio(NumberInfo numberInfo, NumberSentencePlaybackData playbackData)
        {
            // This follows the same placeholder scheme as the addressable loader, but with its own
            // dictionary.
            if (playbackData.LoadedWebAudio.ContainsKey(numberInfo.Path))
            {
                return playbackData.LoadedWebAudio[numberInfo.Path];
            }

            playbackData.LoadedWebAudio.Add(numberInfo.Path, null);
            // The path must be an absolute URI, or the Uri constructor throws.
            Uri uri = new Uri(numberInfo.Path);
            using UnityWebRequest www = new UnityWebRequest(uri);
            // The response is decoded as MPEG audio whatever the file extension is.
            www.downloadHandler = new DownloadHandlerAudioClip(uri, AudioType.MPEG);
            await www.SendWebRequest();
            AudioClip clip = DownloadHandlerAudioClip.GetContent(www);
            playbackData.LoadedWebAudio[numberInfo.Path] = clip;
            return clip;
        }
    }

    /// <summary>
    /// Thrown by InitializeLanguage after the English fallback has already been loaded.
    /// </summary>
    [Serializable]
    public class InitializeLanguageException : Exception
    {
        public InitializeLanguageException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// Thrown by LoadAudioClip when a path has no location, the location check fails, or the clip
    /// fails to load.
    /// </summary>
    [Serializable]
    public class AudioClipLoadException : Exception
    {
        public AudioClipLoadException(string message) : base(message)
        {
        }
    }


    [Serializable]
    public class LanguageSupportException : Exception
    {
        public LanguageSupportException(string message) : base(message)
        {
        }
    }
}
