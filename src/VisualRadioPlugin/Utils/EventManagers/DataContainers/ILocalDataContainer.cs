/*
 * Holds one data object that can be replaced whole, rewritten through a function that names the
 * changed key, or read back.
 */
using System;

namespace VisualRadioPlugin.Utils.EventManagers.DataContainers
{
    public interface ILocalDataContainer<TData> where TData : class
    {
        void SetData(TData data);

        void UpdateData(Func<TData, TData> update_action, string changed_key);

        TData GetData();
    }
}
