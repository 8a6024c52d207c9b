/*
 * On entering an animator state, finds every object tagged lid and moves the one whose animator
 * holds this behaviour ten units along its local z axis.
 */
using UnityEngine;

public class layerBehind : StateMachineBehaviour {

    GameObject[] lid = new GameObject[5];
    
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        lid = GameObject.FindGameObjectsWithTag("lid");

        for(int i = 0; i < lid.Length; i++)
        if(lid[i].GetComponent<Animator>().GetBehaviour<layerBehind>() == this)
            {
                lid[i].transform.Translate(0,0,10);
            }

    }
}
