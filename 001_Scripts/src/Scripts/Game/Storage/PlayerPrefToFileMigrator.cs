/*
 * Moves up to six legacy profile slots into per-user profile files. The slots are stored as JSON
 * strings under keys Slot_Infos0 to Slot_Infos5 in a DataPersistence with the VALROVIA_DATA/
 * prefix. TryMigrate loads every existing slot and writes each open one through a
 * FileBaseDataStorage under ProfileStatusManager.StorageKey. It then deletes the key of every
 * slot, open or closed, so the old keys are gone after a run.
 */
using TalreLin.BigNumbers.Profiles;
using UnityEngine;
using TalreLin.BigNumbers.Core.Progression;
using TalreLin.BigNumbers.App.Synchronization;
using VALROVIA.Persistence;

namespace TalreLin.BigNumbers.Storage
{
    public class PlayerPrefToFileMigrator
    {
        public const string DATA_STORE_PREFIX = "VALROVIA_DATA/";

        public static string DEFAULT_TELLAREL_USER_NAME = "default_k_family_user";
        public static string SLOT_DATA_PATH = "Slot_Infos";
        /// <summary>
        /// Indexed by slot number; a null entry means no stored key was found for that slot.
        /// </summary>
        ProfileStatusManager.StatusInfo[] oldSlots = new ProfileStatusManager.StatusInfo[6];
        private readonly DataPersistence dataPersistence;

        public PlayerPrefToFileMigrator()
        {
            dataPersistence = new DataPersistence(DATA_STORE_PREFIX);
        }

        public void TryMigrate()
        {
            MigrateSlots();
        }
        void LoadAllSlots()
        {
            for (int i = 0; i < oldSlots.Length; ++i)
            {
                if (dataPersistence.HasKey(SLOT_DATA_PATH + i))
                {
                    LoadSlot(i);
                }
            }
        }
        void LoadSlot(int slotIndex)
        {
            if (dataPersistence.HasKey(SLOT_DATA_PATH + slotIndex))
            {
                JsonSerializor serializor = new JsonSerializor();
                string slotJson = dataPersistence.GetString(SLOT_DATA_PATH + slotIndex, "");
                ProfileStatusManager.StatusInfo info = serializor.Deserialize<ProfileStatusManager.StatusInfo>(slotJson);
                oldSlots[slotIndex] = info;
            }
            else
            {
                oldSlots[slotIndex] = null;
            }
        }

        bool IsSlotOpen(int i)
        {
            // Checks the index and a missing slot before reading m_SlotIsOpen.
            return i < oldSlots.Length && oldSlots[i] != null && oldSlots[i].m_SlotIsOpen;
        }

        void MigrateSlots()
        {
            LoadAllSlots();

            for (int i = 0; i < oldSlots.Length; i++)
            {
                if (IsSlotOpen(i))
                {
                    //migrating this slot
                    string username = oldSlots[i].m_PlayerName;
                    // The default user name is saved under the profile name auto instead.
                    if (username == DEFAULT_TELLAREL_USER_NAME)
                        username = "auto";

                    var path = StorageUtility.GetProfileSavePath(username);

                    // Fills m_maxCashEverHeld from the slot's cash before saving, so the migrated
                    // record carries a value for it.
                    oldSlots[i].m_DataBkCounterMgr.m_maxCashEverHeld = ProgressionUtility.GetCash(oldSlots[i]);

                    ObjectFileStorer storerer = new ObjectFileStorer(new JsonSerializor(), path, false);
                    storerer.GetPath(true);
                    FileBaseDataStorage storage = new FileBaseDataStorage(storerer);
                    storage.Set(ProfileStatusManager.StorageKey, oldSlots[i]);
                    storage.Save();
                }
                // putting this out of the if to delete open slots AND closed slots
                DeleteSlot(i);
            }
        }

        void DeleteSlot(int i)
        {
            // Key example: slot 3 is deleted as Slot_Infos3, the same key that LoadSlot read.
            dataPersistence.DeleteKey(SLOT_DATA_PATH + i);
        }
    }
}
