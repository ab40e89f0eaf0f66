/*
 * Each time this pooled UI object is enabled, it flies to the game panel's hbImg over one second,
 * then despawns into UIPool.
 */
using DG.Tweening;
using proSmallPusher;
using UnityEngine;
using PathologicalGames;

public class ImageMove : MonoBehaviour
{
    /// <summary>
    /// Holds the previous target when PanelGame is absent.
    /// </summary>
    private Vector3 endPos=Vector3.zero;
    private void OnEnable()
    {
        PanelGame panelGame = UIManager.Instance.GetPanel<PanelGame>();

        if (panelGame!=null)
        {
            endPos = panelGame.hbImg.position;
        }

        this.transform.DOMove(endPos, 1f).SetEase(Ease.InCirc).OnComplete(() =>
        {
            PoolManager.Pools["UIPool"].Despawn(this.transform);
        });
    }
}
