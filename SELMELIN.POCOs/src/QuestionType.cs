/*
 * Question kinds numbered in steps of 10, from Presentation at 10 up to MultipleMatrix at 140.
 */
namespace SELMELIN.POCOs
{
    public enum QuestionType
    {
        Presentation = 10,
        Text = 20,
        MultipleMany = 30,
        MultipleSingle = 40,
        Date = 50,
        Boolean = 60,
        Slider = 70,
        DateRange = 80,
        RangeSlider = 90,
        MultipleValue = 100,
        SinglePoi = 110,
        SingleUser = 120,
        MultipleUser = 130,
        MultipleMatrix = 140
    }
}
