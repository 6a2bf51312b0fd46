/*
 * Keeps a row of randomly chosen skill-ball objects under this transform, spawned in batches on a
 * timer and slid into evenly spaced slots with DOTween. Check resolves a pick by its 1-based
 * position: a parry consumes that single ball, possibly turning it into a guard tag through a
 * two-step combo, while a normal pick removes it together with up to three same-tagged neighbours.
 * Each removed ball is reported through returnEvent as a numeric code taken from its tag plus a
 * ball count. List order defines slot positions, so every removal is followed by a reposition.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

public class Spawner : MonoBehaviour
{
    [Header("技能球")]
    public GameObject[] currentChildPrefab;
    public GameObject[] childPrefabs1;
    public GameObject[] childPrefabs2;
    public GameObject[] childPrefabs3;
    public GameObject[] childPrefabs4;
    public GameObject comboTip;

    [Header("相关参数")]
    public int maxChildren;       // 最大子物体数量
    public int batchCount;        // 单次生成数量
    /// <summary>
    /// Parry combo step: 1 after a first parry, back to 0 on a second slash or stand parry, any
    /// normal pick, or the 4 s timeout.
    /// </summary>
    public int combo = 0;
    public float spawnInterval;  // 生成间隔
    public float pixelSpacing = 140f; // 节点像素间距

    [Header("UI Settings")]
    public Transform spawnPoint;
    /// <summary>
    /// Live balls in slot order; index i sits at spawnPoint plus i times currentSpacing.
    /// </summary>
    private List<GameObject> spawnedChildren = new List<GameObject>();
    private Vector3 currentSpacing;
    private Coroutine clearComboRoutine;
    public Vector3 spacing;      // 节点间的间距
    public float moveDuration;   // 移动持续时间

    [Header("事件监听")]
    public UnityEvent<int,int> returnEvent;

    private void Start()
    {
        currentChildPrefab = childPrefabs1;
        comboTip.SetActive(false);
        CalculateRealSpacing(); // 计算实际间距
        StartCoroutine(SpawnBatchCoroutine());
    }

    private void CalculateRealSpacing()
    {
        float scaleFactor = GetComponentInParent<Canvas>().scaleFactor;
        // E.g. 140 at a scale factor of 1.5 gives 210; y and z stay 0, so the row runs
        // horizontally.
        currentSpacing.x = pixelSpacing * scaleFactor; // 将像素间距转换为Canvas单位
    }

    private void Update()
    {
        // Only 1 and 0 change the tip; any other combo value leaves it as it was.
        if (combo == 1)
        {
            comboTip.SetActive(true);
        }
        if (combo == 0)
        {
            comboTip.SetActive(false);
        }
    }
    
    private IEnumerator SpawnBatchCoroutine()
    {
        while (true) // 保持生成直到被外部停止
        {
            for (int i = 0; i < batchCount; i++)
            {
                // Once full, the rest of the batch is skipped, but the loop keeps ticking so
                // spawning resumes after removals.
                if (spawnedChildren.Count >= maxChildren) break;
                
                // 直接实例化为子物体
                int randomIndex = Random.Range(0, currentChildPrefab.Length);
                GameObject childInstance = Instantiate(
                    currentChildPrefab[randomIndex], 
                    spawnPoint.position,
                    spawnPoint.rotation,
                    transform // 设置父物体
                );
                
                spawnedChildren.Add(childInstance);
            }
            
            UpdateQueuePositions();
            yield return new WaitForSeconds(spawnInterval);
        }
    }

    private void UpdateQueuePositions()
    {
        for (int i = 0; i < spawnedChildren.Count; i++)
        {
            if (spawnedChildren[i] != null)
            {
                // E.g. slot 2 with spacing 210 targets 420 units right of the spawn point; null
                // entries still hold their slot.
                Vector3 targetPos = spawnPoint.position + i * currentSpacing;
                // 平滑移动到目标位置（使用DOTween）
                spawnedChildren[i].transform.DOMove(targetPos, moveDuration);
            }
        }
    }
    
    /// <summary>
    /// num is 1-based, so num 1 addresses spawnedChildren[0]; out-of-range or destroyed slots are
    /// ignored.
    /// </summary>
    public void Check(int num, bool isParry)
    {
        // 验证索引有效性
        int index = num - 1;
        if (index < 0 || index >= spawnedChildren.Count) return;
        if (spawnedChildren[index] == null) return;
        
        // Used unchanged for the neighbour search, and for parries whose tag has no guard mapping.
        string targetTag = spawnedChildren[index].tag;
        
        // 连通块遍历
        HashSet<int> processed = new HashSet<int>();
        Queue<int> queue = new Queue<int>();
        queue.Enqueue(index);
        processed.Add(index);

        if (isParry)
        {
            if (combo == 0)
            {
                // First parry: slash and stand map to their first guard, jab goes straight to
                // jabGuard2, and combo becomes 1.
                switch (spawnedChildren[index].tag)
                {
                    case "slash":
                        targetTag = "slashGuard1";
                        combo++;
                        break;
                    case "stand":
                        targetTag = "standGuard1";
                        combo++;
                        break;
                    case "jab":
                        targetTag = "jabGuard2";
                        combo++;
                        break;
                }
                // Starts even if the tag matched no case and combo stayed 0. An earlier window's
                // reset is stopped first, so it cannot clear this combo.
                if (clearComboRoutine != null) StopCoroutine(clearComboRoutine);
                clearComboRoutine = StartCoroutine(WaitClearCombo());
            }
            else
            {
                // Follow-up parry: slash and stand give their second guard and end the combo; jab
                // gives jabGuard2 again and leaves combo unchanged.
                switch (spawnedChildren[index].tag)
                {
                    case "slash":
                        targetTag = "slashGuard2";
                        combo = 0;
                        break;
                    case "stand":
                        targetTag = "standGuard2";
                        combo = 0;
                        break;
                    case "jab":
                        targetTag = "jabGuard2";
                        break;
                }
            }
            // A parry always reports a ball count of 1 and removes only the picked ball.
            TriggerEvent(targetTag, 1);
            if (index < spawnedChildren.Count && spawnedChildren[index] != null)
            {
                Destroy(spawnedChildren[index]);
                spawnedChildren.RemoveAt(index);
            }
            
            UpdateQueuePositions();
        }
        else
        {
            // Any normal pick breaks the parry combo.
            combo = 0;
            
            // Breadth-first walk collecting the contiguous run of targetTag around the pick,
            // capped at four: with tags [jab, slash, slash, slash, slash, slash] and num 4, it
            // takes index 3, then 2 and 4, then 1, and stops, leaving index 5.
            while (queue.Count > 0 && processed.Count < 4)
            {
                int currentIndex = queue.Dequeue();

                // 检查左右相邻项
                int leftIndex = currentIndex - 1;
                if (IsValidIndex(leftIndex) && !processed.Contains(leftIndex) && spawnedChildren[leftIndex].tag == targetTag)
                {
                    processed.Add(leftIndex);
                    queue.Enqueue(leftIndex);
                }
                int rightIndex = currentIndex + 1;
                if (IsValidIndex(rightIndex) && !processed.Contains(rightIndex) && spawnedChildren[rightIndex].tag == targetTag)
                {
                    processed.Add(rightIndex);
                    queue.Enqueue(rightIndex);
                }
            }

            
            // 销毁所有匹配项（从后往前销毁避免索引错位）
            List<int> sortedIndices = new List<int>(processed);
            // Descending order means each RemoveAt leaves the lower indices still to be removed
            // unshifted.
            sortedIndices.Sort((a, b) => b.CompareTo(a)); // 降序排序

            foreach (int i in sortedIndices)
            {
                if (i < spawnedChildren.Count && spawnedChildren[i] != null)
                {
                    Destroy(spawnedChildren[i]);
                    // Destroy is deferred to the end of the frame, so the tag is still readable;
                    // every ball in the group reports the group size, e.g. three slash balls raise
                    // (1, 3) three times.
                    TriggerEvent(spawnedChildren[i].tag, sortedIndices.Count);
                }
            }
            // 清理列表
            foreach (int i in sortedIndices)
            {
                if (i < spawnedChildren.Count)
                    spawnedChildren.RemoveAt(i);
            }

            // 更新剩余项位置
            UpdateQueuePositions();
            
        }
    }
    
    /// <summary>
    /// Real-time wait, so the 4 s window runs even when timeScale is 0.
    /// </summary>
    private IEnumerator WaitClearCombo()
    {
        yield return new WaitForSecondsRealtime(4);
        Debug.Log("清空combo");
        combo = 0;
    }
    

    private bool IsValidIndex(int index)
    {
        return index >= 0 && index < spawnedChildren.Count && 
               spawnedChildren[index] != null;
    }

    private void TriggerEvent(string tag, int ballCount)
    {
        // Maps each tag to a fixed numeric code; a tag not listed raises nothing.
        switch (tag)
        {
            case "slash":
                returnEvent.Invoke(1,ballCount);
                break;
            case "stand":
                returnEvent.Invoke(2,ballCount);
                break;
            case "jab":
                returnEvent.Invoke(3,ballCount);
                break;
            case "ding":
                returnEvent.Invoke(4,ballCount);
                break;
            case "solidStone":
                returnEvent.Invoke(5,ballCount);
                break;
            case "slashGuard1":
                returnEvent.Invoke(6,ballCount);
                break;
            case "slashGuard2":
                returnEvent.Invoke(7,ballCount);
                break;
            case "standGuard1":
                returnEvent.Invoke(8,ballCount);
                break;
            case "standGuard2":
                returnEvent.Invoke(9,ballCount);
                break;
            case "jabGuard2":
                returnEvent.Invoke(10,ballCount);
                break;
        }
    }
}
