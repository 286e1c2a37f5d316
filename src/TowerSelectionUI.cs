/*
 * Tower picker bar. On start, each button takes the sprite GameManager holds for the tower name at
 * the same index, and a click sends that name to GridManager.UpdatePrefabs to change what is
 * previewed and placed.
 */
using UnityEngine;
using UnityEngine.UI;


public class TowerSelectionUI : MonoBehaviour
{
    public Button[] towerButtons;
    public GridManager gridManager; // 用于更新选择的物体
    public string[] tower;

    void Start()
    {
        // tower must be at least as long as towerButtons, or indexing it throws.
        for (int i = 0; i < towerButtons.Length; i++)
        {
            // A per-iteration copy, so each click handler sees its own index.
            int index = i;
            string name = tower[index];
            SetButtonImage(towerButtons[index], GameManager.Instance.GetTowerImageByName(name));

            towerButtons[i].onClick.AddListener(() => OnTowerButtonClicked(index));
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
            Debug.Log("文件未找到或无法加载");
        }

    }


    void OnTowerButtonClicked(int index)
    {
        string name = tower[index];
        gridManager.UpdatePrefabs(name);
    }
}
