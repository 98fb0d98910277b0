/*
 * Applies the inspector-chosen keep-on-load mode to its own object when Awake runs.
 */
using UnityEngine;
using QUAMEZA.ExtensionMethods;

public class DontDestroyOnLoadScript : MonoBehaviour
{
    #region Serialized Fields
    [SerializeField] private CIGEnums.DontDestroyObjectOnLoadMode _mode;
    #endregion


    void Awake()
    {
        this.DontDestroyObjectOnLoad(_mode);
    }
}
