/*
 * Holds the scene references for one barcode minigame type, which SceneMgBarcode steps through in
 * four phases. Each phase has a big clue, a small clue, a found marker, a group of choices and the
 * 1-based index of the correct choice.
 */
using UnityEngine;

public class MgBarcodeGameType : QnElement {
	[Header("MgBarcodeGameType Properties")]
	public QnElement selectElement;

	public QnElement clueBig01;
	public QnElement clueBig02;
	public QnElement clueBig03;
	public QnElement clueBig04;
	public QnElement clueSmall01;
	public QnElement clueSmall02;
	public QnElement clueSmall03;
	public QnElement clueSmall04;
	public QnElement clueSmallFound01;
	public QnElement clueSmallFound02;
	public QnElement clueSmallFound03;
	public QnElement clueSmallFound04;

	[Header("Group 01")]
	public QnElement group01;
	/// <summary>
	/// Compared with QnUtil.GetObjectIndex of the clicked element's name; Range only limits the
	/// inspector slider.
	/// </summary>
	[Range(1, 4)]
	public int correctIndex01 = 1;
	[Header("Group 02")]
	public QnElement group02;
	[Range(1, 4)]
	public int correctIndex02 = 1;
	[Header("Group 03")]
	public QnElement group03;
	[Range(1, 4)]
	public int correctIndex03 = 1;
	[Header("Group 04")]
	public QnElement group04;
	[Range(1, 4)]
	public int correctIndex04 = 1;
}
