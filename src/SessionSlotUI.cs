/*
 * Shows one save slot's summary from SaveManager, chosen by slot_index, and refreshes on each
 * enable or when UpdateDataFromSave is called.
 */
using UnityEngine;

public class SessionSlotUI : MonoBehaviour {

    public int slot_index;

    public GameObject EmptySlot_Root;
    public GameObject SaveGameSlot_Root;
    public GameObject CurrentSlot_Root;

    public tk2dTextMesh PlayerName;
    public tk2dTextMesh TotalScore;

    public tk2dTextMesh TimePlayed;
    public tk2dTextMesh PercentComplete;

    protected void OnEnable()
    {
        UpdateDataFromSave();
    }

    public void UpdateDataFromSave()
    {
        SessionSaveData current_save = SaveManager.Singleton.GetSessionForIndex(slot_index);

        // The slot counts as current when its save is equal under == to the manager's current
        // session.
        bool is_current_slot = (current_save == SaveManager.Singleton.CurrentSession);
        if (is_current_slot)
        {
            CurrentSlot_Root.SetActive(true);
        }
        else
        {
            CurrentSlot_Root.SetActive(false);
        }

        // A save that has not finished training shows as an empty slot. If it is the current slot,
        // it shows neither the empty view nor the save details.
        if (current_save.HasFinishedTraining() == false)
        {
            SaveGameSlot_Root.SetActive(false);
            if (!is_current_slot)
            {
                EmptySlot_Root.SetActive(true);
            }
            else
            {
                EmptySlot_Root.SetActive(false);
            }
        }
        else
        {
            SaveGameSlot_Root.SetActive(true);
            EmptySlot_Root.SetActive(false);

            PlayerName.text = current_save.PlayerName;

            int total_score = current_save.GetTotalScore();
            TotalScore.text = total_score.ToString();

            TimePlayed.text = LevelData.TimeToFormattedString(current_save.TotalGameTime, true);
            // The percentage is shown to one decimal place, so 42.56 becomes "42.6%".
            PercentComplete.text = (current_save.GetSessionPercentCompleteScore()).ToString("F1") + "%";
        }    
    }
}
