/*
 * Binds one profile slot to a stored settings string that holds the profile's JSON. Save
 * serializes Profile into it, and Load deserializes it with ProfileHelper.ProfileVersion.
 * SettingsManager decides from the stored value whether the slot is empty.
 */
using MiniJSON;

namespace GameLogic
{
    public class ProfileRecord
    {
        public readonly SettingsValue<string> ProfilePlayerPrefsValue;
        public ProfileV1 Profile;
        public readonly Index1<ProfileSet> Index;

        public ProfileRecord(SettingsValue<string> profilePlayerPrefsValue, ProfileV1 profile, Index1<ProfileSet> index)
        {
            ProfilePlayerPrefsValue = profilePlayerPrefsValue;
            Profile = profile;
            Index = index;
        }

        public bool IsDef()
        {
            return !IsUndef();
        }

        public bool IsUndef()
        {
            return SettingsManager.IsProfileUndefined(ProfilePlayerPrefsValue);
        }

        public void Save()
        {
            string json = MiniJsonHelper.Serialize(Profile);
            ProfilePlayerPrefsValue.Value = json;
        }

        public void Load()
        {
            var json = ProfilePlayerPrefsValue.Value;
            UnityEngine.Debug.Log(json);
            Profile = ProfileHelper.Deserialize(json, ProfileHelper.ProfileVersion);
        }

        /// <summary>
        /// Takes over another slot's profile and stored JSON, then empties that slot;
        /// ProfileManager.Remove uses this to shift slots down.
        /// </summary>
        public void MoveFrom(ProfileRecord record)
        {
            Profile = record.Profile;
            ProfilePlayerPrefsValue.Value = record.ProfilePlayerPrefsValue.Value;
            record.Remove();
        }

        public void Remove()
        {
            Profile = null;
            SettingsManager.SetProfileUndefined(ProfilePlayerPrefsValue);
        }
    }
}
