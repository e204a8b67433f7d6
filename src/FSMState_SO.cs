/*
 * Asset holding a state name that FSMGraph_SO matches against State type names.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewState", menuName = "FSM/State")]
public class FSMState_SO : ScriptableObject
{
    [SerializeField] private string stateName;
    public string StateName
    {
        get
        {
            return stateName;
        }
    }
}
