using UnityEngine;

namespace Gartera.YRegistry
{
    /// <summary>
    /// A value kept in the device registry under a name.
    /// </summary>
    public abstract class BasicRegistryField
    {
        public object field;
        protected string _name;

        public abstract void Save();
        public abstract void Load();
    }

    public class RegistryFieldInt : BasicRegistryField
    {
        public RegistryFieldInt(string name)
        {
            _name = name;
            field = 0;
        }

        public override void Save()
        {
            PlayerPrefs.SetInt(_name, (int)field);
        }

        public override void Load()
        {
            field = PlayerPrefs.GetInt(_name);
        }
    }
}

namespace Gartera.GooglePlayService
{
    /// <summary>
    /// Save data that turns itself into bytes and back for a save system.
    /// </summary>
    public abstract class BasicSaveDataBundle
    {
        public abstract void RegenerateSaveData();
        public abstract byte[] ToByteArray();
        public abstract BasicSaveDataBundle FromByteArray(byte[] array);
    }

    public class AndroidSaveSystem
    {
    }
}
