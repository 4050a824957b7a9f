/*
 * Each time the component is enabled, writes every listed name and value into Animator float
 * parameters. If no Animator is assigned, it uses one found on the same GameObject.
 */
using System.Collections.Generic;
using UnityEngine;

public class FloatParameterSetter : MonoBehaviour
{
    [SerializeField] Animator animator;
    [SerializeField] List<FloatParameter> parameters;

    void OnEnable()
    {
        if (animator == null)
        {
            animator = GetComponent<Animator>();
        }
        foreach (var param in this.parameters)
        {
            animator.SetFloat(param.name, param.value);
        }
    }
}

/// <summary>
/// Name of one Animator float parameter and the value to set it to.
/// </summary>
[System.Serializable]
public class FloatParameter
{
    public string name;
    public float value;
}
