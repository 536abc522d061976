namespace Tutorial.Data
{
    /// <summary>
    /// Tutorial lessons by index in TutorialHelper.Lessons: aiming in the first match, then the
    /// weapon skill button.
    /// </summary>
    public enum TutorialTriggerType
    {
        OnGame = 0,
        OnSkillButton = 1
    }
}
