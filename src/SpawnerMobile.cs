/*
 * Keeps a row of randomly chosen skill balls under this transform and resolves inputs against it.
 * A coroutine adds up to batchCount balls every spawnInterval until maxChildren are alive, then
 * tweens the row into a line from spawnPoint. Check takes a 1-based position. A parry consumes
 * only that ball and advances a combo, while a normal hit also takes up to three adjacent balls
 * with the same tag. Each removal is reported through returnEvent as a numeric kind and a count,
 * and the row is tweened back into place.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using DG.Tweening;
using UnityEngine.Events;

public class SpawnerMobile : MonoBehaviour
{
    [Header("技能球")]
    public GameObject[] currentChildPrefab;

    public GameObject[] childPrefabs1;
    public GameObject[] childPrefabs2;
    public GameObject[] childPrefabs3;
    public GameObject[] childPrefabs4;

    public GameObject comboTip;
    [Header("相关参数")]
    public int maxChildren;
    public int batchCount;
    /// <summary>
    /// A first parry on a slash, stand or jab ball sets it to 1; a second parry on slash or stand,
    /// any normal hit, or the four-second timer sets it back to 0.
    /// </summary>
    public int combo;
    public float spawnInterval;

    [Header("UI Settings")]
    public Transform spawnPoint;
    /// <summary>
    /// Horizontal gap between balls in canvas pixels; scaled once by the canvas scale factor into
    /// currentSpacing, the offset actually applied.
    /// </summary>
    public float pixelSpacing = -140f;
    Vector3 currentSpacing;
    Coroutine clearComboRoutine;
    public Vector3 spacing;
    public float moveDuration;

    /// <summary>
    /// List order is row order: index 0 sits at spawnPoint, and Check's num is an index here plus
    /// one.
    /// </summary>
    private List<GameObject> spawnedChildren = new List<GameObject>();

    [Header("事件监听")]
    public UnityEvent<int, int> returnEvent;

    void Start()
    {
        currentChildPrefab = childPrefabs1;

        comboTip.SetActive(false);
        CalculateRealSpacing();
        StartCoroutine(SpawnBatchCoroutine());
    }

    void CalculateRealSpacing()
    {

        // Needs a parent Canvas; it runs once, so later scale factor changes do not alter the
        // spacing.
        float scaleFactor = GetComponentInParent<Canvas>().scaleFactor;
        // 计算适配后的间距（Y/Z轴保持为0）
        currentSpacing.x = pixelSpacing * scaleFactor;
    }

    void Update()
    {
        // Values of combo other than 0 or 1 leave the tip as it was.
        if (combo == 1)
        {
            comboTip.SetActive(true);
        }
        if(combo == 0)
        {
            comboTip.SetActive(false);
        }
    }

    IEnumerator SpawnBatchCoroutine()
    {
        while (true)
        {
            for (int i = 0; i < batchCount; i++)
            {
                // Stops this batch at the cap; spawning resumes on a later interval once balls are
                // removed.
                if (spawnedChildren.Count >= maxChildren) break;

                int randomIndex = UnityEngine.Random.Range(0, currentChildPrefab.Length);

                GameObject newChild = Instantiate(currentChildPrefab[randomIndex], spawnPoint.position,spawnPoint.rotation ,this.transform);
                // 将新生成的技能球添加到列表中
                spawnedChildren.Add(newChild);
            }

            // 更新飞行队列
            UpdateQueuePositions();


            yield return new WaitForSeconds(spawnInterval);
        }
    }
    void UpdateQueuePositions()
    {
        for (int i = 0; i < spawnedChildren.Count; i++)
        {
            if (spawnedChildren[i] != null)
            {
                // 计算目标位置（本地坐标系中的Y/Z偏移会保持）

                Vector3 targetPosition = spawnPoint.position + i * currentSpacing;


                // 使用DOTween同时控制X轴位移和Y/Z轴偏移
                spawnedChildren[i].transform.DOMove(targetPosition, moveDuration);
            }
        }
    }

    /// <summary>
    /// Out-of-range or destroyed slots return early, leaving combo untouched.
    /// </summary>
    public void Check(int num,bool isParry)
    {
        int index = num - 1;
        if (index < 0 || index >= spawnedChildren.Count)
        {
            return;
        }

        if(spawnedChildren[index] == null)
        {
            return;
        }

        string tagToCheck = spawnedChildren[index].tag;

        HashSet<int> indicesToCheck = new HashSet<int>();

        Queue<int> positionsToCheck = new Queue<int>();
        positionsToCheck.Enqueue(index);
        indicesToCheck.Add(index);

        if (isParry)
        {
            if(combo == 0)
            {
                switch (spawnedChildren[index].tag)
                {
                    case "slash":
                        tagToCheck = "slashGuard1";
                        combo += 1;
                        break;
                    case "stand":
                        tagToCheck = "standGuard1";
                        combo += 1;
                        break;
                    case "jab":
                        tagToCheck = "jabGuard2";
                        combo += 1;
                        break;
                    default:
                        break;
                }
                // The reset coroutine starts even when the tag matched no case, so an unmatched
                // parry still starts a timer. An earlier reset is stopped, so it cannot clear this
                // combo.
                if (clearComboRoutine != null) StopCoroutine(clearComboRoutine);
                clearComboRoutine = StartCoroutine(WaitClearCombo());

            }
            else
            {
                switch (spawnedChildren[index].tag)
                {
                    case "slash":
                        tagToCheck = "slashGuard2";
                        combo = 0;
                        break;
                    case "stand":
                        tagToCheck = "standGuard2";
                        combo = 0;
                        break;
                    case "jab":
                        tagToCheck = "jabGuard2";
                        break;
                    default:break;
                }
            }

            // A tag with no case keeps the ball's own tag, so TriggerEvent sends code 1–5 for it
            // or nothing.
            TriggerEvent(tagToCheck, 1);

            if (index >= 0 && index < spawnedChildren.Count && spawnedChildren[index] != null)
            {
                Destroy(spawnedChildren[index]);
                spawnedChildren.RemoveAt(index);
            }

            UpdateQueuePositions();
            return;
        }

        // A normal hit breaks the combo; a running reset coroutine is left to finish.
        combo = 0;



        // Breadth-first spread over neighbours whose tag equals the touched ball's, at most four
        // in all. Example: five slash balls, touched index 2: the first pass adds 1 and 3, the
        // next adds 0, then the loop stops, so 0–3 go.
        while (positionsToCheck.Count > 0 && indicesToCheck.Count < 4)
        {
            int currentIndex = positionsToCheck.Dequeue();

            // 检查前一个位置
            int prevIndex = currentIndex - 1;
            if (IsValidIndex(prevIndex) && !indicesToCheck.Contains(prevIndex))
            {

                if (spawnedChildren[prevIndex].tag == tagToCheck)
                {
                    indicesToCheck.Add(prevIndex);
                    positionsToCheck.Enqueue(prevIndex);
                }
            }

            // 检查后一个位置
            int nextIndex = currentIndex + 1;
            if (IsValidIndex(nextIndex) && !indicesToCheck.Contains(nextIndex))
            {

                if (spawnedChildren[nextIndex].tag == tagToCheck)
                {
                    indicesToCheck.Add(nextIndex);
                    positionsToCheck.Enqueue(nextIndex);
                }
            }
        }

        // 销毁匹配的球体
        List<int> sortedIndices = new List<int>(indicesToCheck);
        
        // Descending order keeps the smaller indices pointing at the same balls while RemoveAt
        // runs.
        sortedIndices.Sort((a, b) => b.CompareTo(a));

        

        foreach (int matchedIndex in sortedIndices)
        {
            if (matchedIndex < spawnedChildren.Count && spawnedChildren[matchedIndex] != null)
            {
                Destroy(spawnedChildren[matchedIndex]);
                // Destroy takes effect after the frame, so the tag is still readable; every
                // removed ball sends one event whose count is the group size.
                TriggerEvent(spawnedChildren[matchedIndex].tag, sortedIndices.Count);

            }
        }
        // 从列表中移除被销毁的球体
        foreach (int matchedIndex in sortedIndices)
        {
            if (matchedIndex < spawnedChildren.Count)
            {
                spawnedChildren.RemoveAt(matchedIndex);

            }
        }

        

        // 队列整体左移
        UpdateQueuePositions();
    }

    IEnumerator WaitClearCombo()
    {
        // Realtime wait, so the combo still expires while Time.timeScale is 0.
        yield return new WaitForSecondsRealtime(4);
        Debug.Log("清空combo");
        combo = 0;
    }
    // 检查索引是否有效
    private bool IsValidIndex(int index)
    {
        return index >= 0 && index < spawnedChildren.Count && spawnedChildren[index] != null;
    }
    /// <summary>
    /// Maps tags to codes 1–10 for listeners; tags outside the list send nothing.
    /// </summary>
    void TriggerEvent(string tag, int ballCount)
    {
        switch (tag)
        {
            case "slash":returnEvent.Invoke(1, ballCount);break;
            case "stand": returnEvent.Invoke(2, ballCount); break;
            case "jab":returnEvent.Invoke(3, ballCount);break;
            case "ding": returnEvent.Invoke(4, ballCount); break;
            case "solidStone": returnEvent.Invoke(5, ballCount); break;
            case "slashGuard1": returnEvent.Invoke(6, ballCount); break;
            case "slashGuard2": returnEvent.Invoke(7, ballCount); break;
            case "standGuard1": returnEvent.Invoke(8, ballCount); break;
            case "standGuard2": returnEvent.Invoke(9, ballCount); break;
            case "jabGuard2": returnEvent.Invoke(10, ballCount); break;
        }

    }
}
