/*
 * Festival asset storing a type, an icon, a water color, a medal term and start and end dates as
 * separate month and day integers. The getters return the raw numbers with no range check or date
 * conversion. GetName uses Index itself as the localization term instead of a content_ prefixed
 * key.
 */
using UnityEngine;

[CreateAssetMenuAttribute(fileName = "New Festival Content", menuName = "Content/Festival Content")]
public class FestivalContentObject : ContentObject {
    [Header("Properties")]
    [SerializeField] private FestivalType festivalType;

    [Header("Date")]
    [SerializeField] private int startMonth;
    [SerializeField] private int startDay;
    [SerializeField] private int endMonth;
    [SerializeField] private int endDay;

    [Header("References")]
    [SerializeField] private Sprite Icon;
    [SerializeField] private Color waterColor = Color.blue;

    [Header("Text")]
    [SerializeField] private string medalTerm = "";

    public override string GetName() {
        return I2.Loc.LocalizationManager.GetTranslation(Index);
    }

    public override Sprite GetIcon(ContentIconType _contentIconType = ContentIconType.Default) {
        return Icon;
    }
    public FestivalType GetFestivalType() {
        return festivalType;
    }
    public Color GetWaterColor() {
        return waterColor;
    }
    public int GetStartMonth() {
        return startMonth;
    }
    public int GetEndMonth() {
        return endMonth;
    }
    public int GetStartDay() {
        return startDay;
    }
    public int GetEndDay() {
        return endDay;
    }
}
