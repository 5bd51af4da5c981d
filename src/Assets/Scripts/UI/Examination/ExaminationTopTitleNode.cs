/*
 * Holds the back button and title text that examination nodes rewire.
 */
using Miroza.UI;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ExaminationTopTitleNode : Node {

    public GameObject _backBtn;
    public Text _title;
}
