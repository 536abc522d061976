/*
 * Builds a list of achievement rows under _content from the game database, plus an
 * "unlocked/total" header. Start and every database OnDataChanged trigger a full rebuild: old rows
 * are destroyed, the list is re-read, the header is recounted and rows are instantiated. A
 * single-achievement update from AchievementManager instead patches one existing row. That row is
 * found by the object name the rebuild gave it, so row names link the two paths.
 */
using System;
using System.Collections.Generic;
using Achievements;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class AchievementListHelper : MonoBehaviour
{
    [SerializeField] private GameObject _achievementPrefab;

    private List<AchievementData> _achievements;

    [SerializeField] private Transform _content;

    private int _achievementCount;

    private int _achievementUnlockedCount;

    [SerializeField] private TextMeshProUGUI _achievementCountText;

    /// <summary>
    /// Indexed by a stage's position within its achievement, so it needs at least as many sprites
    /// as the longest stage list.
    /// </summary>
    [SerializeField] private Sprite[] _stageSprites;

    private void Awake()
    {
        GameManagment.GameDataBase.Instance.OnDataChanged += UpdateData;
    }

    private void Start()
    {
        AchievementManager.Instance.OnAchievementUpdate += UpdateAchievementList;
        UpdateData();
    }

    private void UpdateAchievementList(AchievementData achievement)
    {
        // The row is found by name, which has to match the item.name set in
        // InstantiateAchievements: plain Name, or "Name StageNumber" for staged achievements.
        var rowName = achievement.Name;

        if (achievement.AchievementStages.Count > 0)
        {
            string lastStage = "";
            // Keeps the last received stage in list order; e.g. stages 1, 2, 3 with 1 and 2
            // received give the row "Name 2".
            for (int i = 0; i < achievement.AchievementStages.Count; i++)
            {
                if (achievement.AchievementStages[i].IsRecieved)
                {
                    lastStage = achievement.AchievementStages[i].StageNumber;
                }
            }

            rowName = $"{achievement.Name} {lastStage}";
        }
        var recievedAchievementTransform = _content.Find(rowName);
        // An empty counter marks a row that was built locked, so only the first update whitens the
        // icon and hides the lock icon.
        if(String.IsNullOrEmpty(recievedAchievementTransform.Find("Counter").GetComponentInChildren<TextMeshProUGUI>().text))
        {
            recievedAchievementTransform.Find("Icon").GetComponent<Image>().color = Color.white;
            recievedAchievementTransform.Find("Counter").Find("LockIcon").GetComponent<Image>().gameObject.SetActive(false);
        }
        // From then on the counter shows the achievement's total Count, and the header is
        // recounted.
        recievedAchievementTransform.Find("Counter").GetComponentInChildren<TextMeshProUGUI>().text =  achievement.Count.ToString();
        CountAndSetAchievements();
    }

    public void UpdateData()
    {
        // The order matters: clear the old rows, take the current list, recount the header from
        // it, then build the new rows.
        CheckAchievementList();
        GetAchievements();
        CountAndSetAchievements();
        InstantiateAchievements();
    }

    private void CheckAchievementList()
    {
        if (_content.childCount > 0)
        {
            ClearAchievementList();
        }
    }

    private void ClearAchievementList()
    {
        // Destroy takes effect after the current frame's update, so the old rows are still
        // children of _content while the new ones are created in the same UpdateData call.
        foreach (Transform child in _content.transform)
        {
            Destroy(child.gameObject);
        }
    }

    private void GetAchievements()
    {
        _achievements = FindObjectOfType<GameManagment.GameDataBase>().Data.Achievements;
    }

    private void CountAndSetAchievements()
    {
        _achievementCount = _achievements.Count;
        // An achievement counts as unlocked once its Count is above zero, staged or not; e.g. 3
        // such out of 10 shows "3/10".
        var achievementUnlockedInfo = _achievements.FindAll(x => x.Count > 0);
        if (achievementUnlockedInfo != null)
        {
            _achievementUnlockedCount = achievementUnlockedInfo.Count;
        }

        _achievementCountText.text = String.Format("{0}/{1}", _achievementUnlockedCount, _achievementCount);
    }

    private void InstantiateAchievements()
    {
        for (int i = 0; i < _achievements.Count; i++)
        {
            if (_achievements[i].AchievementStages.Count > 0)
            {
                for (int j = 0; j < _achievements[i].AchievementStages.Count; j++)
                {
                    Transform item = Instantiate(_achievementPrefab, _content).transform;
                    // The chained assignment sets both the label and the object name, which is the
                    // key UpdateAchievementList looks rows up by.
                    item.Find("Name").GetComponent<TextMeshProUGUI>().text = item.name = String.Format("{0} {1}", _achievements[i].Name,_achievements[i].AchievementStages[j].StageNumber);
                    item.Find("Icon").GetComponent<Image>().sprite = _achievements[i].Icon;
                    item.Find("Description").GetComponent<TextMeshProUGUI>().text = _achievements[i].Description.Replace("{num}", _achievements[i].AchievementStages[j].NeededValue.ToString());
                    item.Find("Multiplier").gameObject.SetActive(true);
                    item.Find("Multiplier").GetComponent<Image>().sprite = _stageSprites[j];
                    // A stage is reached when Count meets its NeededValue; e.g. Count 7 with
                    // stages needing 5 and 10 gives one row showing "1" and one locked, greyed
                    // row.
                    if (_achievements[i].Count >= _achievements[i].AchievementStages[j].NeededValue)
                    {
                        item.Find("Counter").GetComponentInChildren<TextMeshProUGUI>().text = "1";
                    }
                    else
                    {
                        item.Find("Counter").GetComponentInChildren<TextMeshProUGUI>().text = "";
                        item.Find("Counter").Find("LockIcon").gameObject.SetActive(true);
                        item.Find("Icon").GetComponent<Image>().color = Color.grey;
                    }
                }
            }
            else
            {
                Transform item = Instantiate(_achievementPrefab, _content).transform;
                item.name = _achievements[i].Name;
                item.Find("Icon").GetComponent<Image>().sprite = _achievements[i].Icon;
                item.Find("Name").GetComponent<TextMeshProUGUI>().text = _achievements[i].Name;
                item.Find("Description").GetComponent<TextMeshProUGUI>().text = _achievements[i].Description;
                if (_achievements[i].Count > 0)
                {
                    item.Find("Counter").GetComponentInChildren<TextMeshProUGUI>().text = _achievements[i].Count.ToString();
                }
                else
                {
                    item.Find("Counter").GetComponentInChildren<TextMeshProUGUI>().text = "";
                    item.Find("Counter").Find("LockIcon").gameObject.SetActive(true);
                    item.Find("Icon").GetComponent<Image>().color = Color.grey;
                }
            }
            // After the last achievement, an empty child holding a default LayoutElement is
            // appended, so a non-empty list always ends with one extra child and an empty list
            // gets none.
            if (i == _achievements.Count - 1)
            {
                var emptyObject = new GameObject().transform;
                emptyObject.SetParent(_content);
        
                emptyObject.gameObject.AddComponent<LayoutElement>();
            }
        }
    }
}
