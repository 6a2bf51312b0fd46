/*
 * Puts the attached Enemy into training mode. The B, N and M keys, or the matching button methods,
 * play its slash, stand and jab animations directly.
 */
using UnityEngine;

public class TrainingMode : MonoBehaviour
{
    private Enemy enemy;
    public GameObject TrainingBtn;

    private void Awake()
    {
        enemy = GetComponent<Enemy>();
    }

    private void Start()
    {
        TrainingBtn.SetActive(true);
    }

    private void Update()
    {
        // Set on every frame, which keeps the idle state from making its own decisions.
        enemy.trainingMode = true;

        if (Input.GetKeyDown(KeyCode.B))
        {
            // Flagging a heavy attack also blocks run-state movement until the flag is cleared.
            enemy.isHeavyAttack = true;
            enemy.anim.Play("slash");
        }

        if (Input.GetKeyDown(KeyCode.N))
        {
            enemy.anim.Play("stand");
        }

        if (Input.GetKeyDown(KeyCode.M))
        {
            enemy.anim.Play("jab");
        }
    }

    public void SlashTrain()
    {
        enemy.isHeavyAttack = true;
        enemy.anim.Play("slash");
    }

    public void StandTrain()
    {
        enemy.anim.Play("stand");
    }

    public void JabTrain()
    {
        enemy.anim.Play("jab");
    }
}
