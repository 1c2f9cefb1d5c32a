/*
 * Builds one leaderboard row from a Resources prefab. The row shows the rank number, a shortened
 * name, a medal border for the top three, rank-change arrows, a star count, a highlight for the
 * current user and an optional photo that loads asynchronously.
 */
using System;
using UnityEngine;

public class GUI_LeaderLine : MonoBehaviour
{
	private const string objectPath = "Leaderboard/GUI_LeadersLine";
	private const float userNameTranslateX = 21;
	public const float lineHeight = 48;
	private const int maxNameChars = 25;

	public GameObject userNameGO;
	public GameObject upRankGO;
	public GameObject downRankGO;
	public GUI_StarsCount starCount;
	public GameObject evenBackGO;
	public GameObject userBackGO;
	public GameObject photo;

	public PackedSprite waitingSouls;
	public Renderer photoImage;

	public PackedSprite border;


	public static GUI_LeaderLine CreateNewLine(int id, string userId, string name, int stars, int isRankChange, bool isUser, bool isEven, bool isUpdatePhoto)
	{
		// Each call makes a new prefab instance; the caller parents and positions it.
		GUI_LeaderLine line = (UnityEngine.Object.Instantiate(Resources.Load<GameObject>(objectPath)) as GameObject).GetComponent<GUI_LeaderLine>();

		line.userNameGO.transform.FindChild("Id").GetComponent<SpriteText>().Text =  string.Format("{0}.", id);

		// Names longer than 25 characters are cut to 25 and "..." is added, so a 30-character name
		// shows as 28 characters.
		if(name.Length > maxNameChars) {
			name = name.Substring(0, maxNameChars) + "...";
		}

		line.userNameGO.transform.FindChild("Name").GetComponent<SpriteText>().Text = name;

		UVAnimation curAnim = null;
		// Ranks 1, 2 and 3 pick the Gold, Silver and Bronze border animations; other ranks keep
		// the prefab's default.
		if(id == 1) {
			curAnim = line.border.GetAnim("Gold");
		}

		if(id == 2) {
			curAnim = line.border.GetAnim("Silver");
		}

		if(id == 3) {
			curAnim = line.border.GetAnim("Bronze");
		}

		if(curAnim != null) {
			line.border.PlayAnim(curAnim);
		}


		// The sign of isRankChange picks the up or down arrow. Any nonzero value also shifts the
		// name 21 units right to make room for the arrow.
		line.upRankGO.SetActive(isRankChange > 0);
		line.downRankGO.SetActive(isRankChange < 0);

		line.userNameGO.transform.Translate(isRankChange != 0 ? userNameTranslateX : 0, 0, 0);

		line.starCount.SetStars(stars, 0);
		line.evenBackGO.SetActive(false);

		line.userBackGO.SetActive(isUser);

		line.photo.SetActive(isUpdatePhoto);
		// The spinner stays visible until PhotoLoader calls onPhotoLoad, which hides it and puts
		// the texture on the photo material.
		if(isUpdatePhoto)
		{
			line.waitingSouls.gameObject.SetActive(true);
			PhotoLoader.LoadPhoto(userId, line.onPhotoLoad);
		}

		return line;
	}


	public void onPhotoLoad(Texture2D image)
	{
		waitingSouls.gameObject.SetActive(false);
		photoImage.material.mainTexture = image;
	}
	 


}
