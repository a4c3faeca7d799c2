using UnityEngine;

/// <summary>The maths home's manager: opens its parent gate over its canvas.</summary>
public class MathManager : MonoBehaviour
{
    public static MathManager instance;

    [SerializeField] private GameObject _parentGate;
    [SerializeField] private Transform _canvas;

    private void Awake()
    {
        instance = this;
    }

    public void PostEventShowParentGate(bool isShow)
    {
        if (isShow)
        {
            Instantiate(_parentGate, _canvas);
        }
    }
}
