using System.Linq;
using UnityEngine;

/// <summary>
/// Calls ManageStart on every IManageStart in the loaded scene, inactive ones included, lowest
/// Priority first; it is the scene's last object, so every Awake has run and no Start yet.
/// </summary>
public class StartManager : MonoBehaviour
{
    void Awake()
    {
        IManageStart[] all = FindObjectsOfType<MonoBehaviour>(true).OfType<IManageStart>().OrderBy(m => m.Priority()).ToArray();
        foreach (IManageStart m in all)
        {
            m.ManageStart();
        }
    }
}
