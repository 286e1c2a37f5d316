/*
 * Obstacle picker. On start, each button gets the sprite GameManager holds for the name at the
 * same index in obstacle, and a click passes that name to GridManager.UpdatePrefabs.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class Obstacle
{
    public int id;
    public string name; // 塔名
    public int num; // 数量
}
public class ObstacleSelectionUI : MonoBehaviour
{

    public Button[] obstacleButtons;
    public GridManager gridManager; // 用于更新选择的物体
    public Obstacle[] obstacles;
    public string[] obstacle;

    void Start()
    {
        // obstacle needs at least as many entries as obstacleButtons, or the indexing below
        // throws.
        for (int i = 0; i < obstacleButtons.Length; i++)
        {
            // Copied on each pass so every click handler captures its own index, not the loop
            // variable's final value.
            int index = i;
            string name = obstacle[index];
            SetButtonImage(obstacleButtons[index], GameManager.Instance.GetTowerImageByName(name));

            obstacleButtons[i].onClick.AddListener(() => OnObstacleButtonClicked(index));
        }
    }

    void SetButtonImage(Button button, Sprite sprite)
    {
        if (sprite != null)
        {
                // 设置按钮的纹理
                button.GetComponent<Image>().sprite = sprite;
        }
        else
        {
            Debug.Log("2d文件未找到或无法加载");
        }

    }


    void OnObstacleButtonClicked(int index)
    {
        string name = obstacle[index];
        gridManager.UpdatePrefabs(name);
    }
}
