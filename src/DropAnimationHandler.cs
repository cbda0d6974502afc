/*
 * Restarts the drop child, then hands the object to BMPool one second after the latest
 * StartAnimation call.
 */
using UnityEngine;

public class DropAnimationHandler : BMRecycler
{
    public GameObject drop;

    public void StartAnimation()
    {
        drop.SetActive(false);
        drop.SetActive(true);
        CancelInvoke("Destroy");
        Invoke("Destroy", 1f);
    }

    private void Destroy()
    {
        BMPool.Abandon(this.gameObject);
    }
}
