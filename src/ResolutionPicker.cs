/*
 * Builds a menu of resolution buttons by cloning a template once per entry taken from
 * Screen.resolutions. It then lays out a header, one or two columns of buttons and a cancel
 * button, centred vertically around the parent's origin. Each clone's label and ResolutionButton
 * fields are filled from its resolution. Layout runs on the first enable and on any later DoLayout
 * call, and each run destroys the previous clones first.
 */
using UnityEngine;

using System.Collections.Generic;

public class ResolutionPicker : MonoBehaviour
{

	public tk2dTextMesh HeaderText;

    public GameObject ResButtonTemplate;
	public GameObject CancelButtonRoot;

    bool layout_done = false;

    /// <summary>
    /// More than 12 resolutions switch the layout to two columns.
    /// </summary>
    int number_for_two_columns = 12;

    float header_text_height = 48;
    float cancel_button_height = 48;

    float button_padding_x = 16;

    List<GameObject> MyButtons = new List<GameObject>();

	/// <summary>
	/// At most 24 resolutions are listed.
	/// </summary>
	int max_number = 24;
	
	void OnEnable() //this operates for hiding and reactivating the menu.
	{
		if (layout_done) return;
		DoLayout();
	}
	
	public void DoLayout()
	{
		ClearExisting();
		List<Resolution> reslist = GetResolutionList();
		BoxCollider bc = ResButtonTemplate.GetComponent<BoxCollider>();
		// Button size comes from the template's BoxCollider, so resizing the collider changes the
		// spacing.
		float button_height = bc.size.y;
		float button_width = bc.size.x;
		float button_offset = button_width * 0.5f;

		float backdrop_height = header_text_height + cancel_button_height;
		float button_height_total = 0;
		
		bool use_two_columns = reslist.Count > number_for_two_columns;
		
		if (use_two_columns)
		{
			// Two columns need half the rows, rounded up: 15 entries give (15+1)/2 = 8 rows, with
			// 8 buttons on the left and 7 on the right.
			button_height_total = button_height * ((reslist.Count + 1) / 2);
		}
		else
		{
			button_height_total = button_height * reslist.Count;
		}
		
		backdrop_height += button_height_total;

        float offset_from_top = 16;

		// Example with 10 buttons 40 high: the height is 48+48+400 = 496, the header sits at
		// 248-24+16 = 240, the buttons start at 192 and the cancel button lands at 192-(400+24) =
		// -232.
		float BarStart = backdrop_height * 0.5f - header_text_height * 0.5f + offset_from_top;
		HeaderText.transform.localPosition = new Vector3(0, BarStart, 0);
		BarStart -= header_text_height;
		
        int gobjectindex = 1;

		float currentY = BarStart;
		float columnStart = BarStart;
        
        float currentX = 0;
        if (use_two_columns)
        {
            // Two columns sit half a button width plus padding either side of centre; a single
            // column is centred at x 0.
            currentX = -(button_offset + button_padding_x);
        }
        
        // The template is active only while cloning and is hidden afterwards, so only the clones
        // show.
        ResButtonTemplate.SetActive(true);
		foreach (Resolution res in reslist)
		{
			GameObject new_go = (GameObject)GameObject.Instantiate(ResButtonTemplate);
			// Names are zero-padded, for example "03_ResolutionButton".
			new_go.name = gobjectindex.ToString("00") + "_ResolutionButton";

			new_go.transform.parent= ResButtonTemplate.transform.parent;
			new_go.transform.localPosition = new Vector3(currentX, currentY, 0);

			tk2dTextMesh new_text = new_go.GetComponentInChildren<tk2dTextMesh>();
			new_text.text = res.width + " x " + res.height;

			ResolutionButton resbutton = new_go.GetComponent<ResolutionButton>();
			resbutton.resolution_height = res.height;
			resbutton.resolution_width = res.width;

            new_go.SetActive(true);
            
            MyButtons.Add(new_go);

			currentY -= button_height;
            // After the last row of the left column, x moves to the right column and y returns to
            // the top.
            if (use_two_columns && gobjectindex == (reslist.Count + 1) / 2)
			{
				currentX = (button_offset + button_padding_x);
				currentY = columnStart;

			}
            ++gobjectindex;
        }

        ResButtonTemplate.SetActive(false);

        float cancelY = columnStart - (button_height_total + cancel_button_height * 0.5f);
        CancelButtonRoot.transform.localPosition = new Vector3(0, cancelY, 0);
        layout_done = true;
    }
    
    void ClearExisting()
    {
        while (MyButtons.Count > 0)
        {
            GameObject to_destroy = MyButtons[0];
            MyButtons.RemoveAt(0);
            GameObject.Destroy(to_destroy);
        }
    }
    List<Resolution> GetResolutionList()
    {
        List<Resolution> reslist = new List<Resolution>();

        // Walks from the last entry backward, so the buttons appear in reverse of
        // Screen.resolutions order; when more than 24 entries exist, the first ones are dropped.
        for (int i = Screen.resolutions.Length - 1; i >= 0; --i)
        {
            reslist.Add(Screen.resolutions[i]);

			if(reslist.Count >= max_number)
			{
				break;
			}
        }
        return reslist;
    }
}
