using UnityEngine;

namespace GameHost
{
    // The tutorial: the lessons panel, the "how to use the skill" hint and the TutorialManager.
    internal static class TutorialMenus
    {
        // Indexed as TutorialTriggerType: OnGame 0, OnSkillButton 1.
        private static readonly string[] s_Lessons =
        {
            "Drag back from your hero to aim, release to throw.",
            "Tap while your weapon flies to use its skill.",
        };

        public static void Build(Transform canvas, GameAssets assets)
        {
            var helper = BuildTutorialPanel(canvas);
            BuildSkillHelp(canvas);
            Make.Add<TutorialManager>(Make.Object("TutorialManager"),
                ("_uiPanel", helper),
                ("_trajectoryHelper", assets.TrajectoryHelper),
                ("_secondCharacterWithSkill", assets.SecondCharacterWithSkill),
                ("BlockExitButtonForFirstBattles", 2),
                ("FTUEFreeChestAfterBattles", 3),
                ("AimHelperAngleDeltaToleranceDegrees", 1f));
        }

        // The helper hides every lesson and its OK button in Awake, and shows one lesson at a time.
        private static TutorialHelper BuildTutorialPanel(Transform canvas)
        {
            var panel = Make.Panel("TutorialPanel", canvas).transform;
            var lessons = new GameObject[s_Lessons.Length];
            for (int i = 0; i < lessons.Length; i++)
            {
                var lesson = Make.Rect("Lesson" + i, panel);
                Make.Add<Animation>(lesson, ("clip", new AnimationClip("Lesson" + i, 1f)));
                Make.Text("Text", lesson, s_Lessons[i]);
                lessons[i] = lesson.gameObject;
            }
            return Make.Add<TutorialHelper>(panel,
                ("ShowExitButtonDelay", 3f),
                ("Lessons", lessons),
                ("OkButton", Make.Button("TutorialOK", panel, "OK")));
        }

        // Always active, outside the panels: a match finds it and slides the hint in.
        private static void BuildSkillHelp(Transform canvas)
        {
            var skillHelp = Make.Rect("SkillHelp", canvas);
            var helpPanel = Make.Rect("HelpPanel", skillHelp);
            var helpButton = Make.Button("HowToUseSkill", helpPanel, "How to use skill?");
            helpPanel.gameObject.SetActive(false);
            Make.Add<HowToUseSkillButton>(skillHelp,
                ("TutorialLessonIndex", 1),
                ("HelpPanel", helpPanel.gameObject),
                ("helpButton", helpButton));
        }
    }
}
