/*
 * Lists game phases in order, from zombie selection through choosing an area and the question and
 * answer steps, to showing the score.
 */
namespace Alretra.Rabbit.Gameplay
{
    public enum GameStatus
    {
        ZombieSelect,
        NewGame,
        Intro,
        ShowArea,
        AllowChooseArea,
        ChoseAreaFinished,
        PrepareQuestion,
        ShowQuestion,
        ShowAnswers,
        AlowAnswering,
        AnsweringFinisht,
        PresentRightAnswer,
        PrsentScore
    }
}
