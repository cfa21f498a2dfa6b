/*
 * Holds an Animator field and adds no behaviour of its own.
 */
using UnityEngine;

public class UIBoundaryController : MonoBehaviour
{

    public Animator Anim;
    void Start()
    {

    }
}
