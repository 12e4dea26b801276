// The scenes and Resources assets that the scripts load by name, built in code as Unity's scene files and
// Resources folder would hold them, with blank placeholder art.
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using static Pusteblume.Example.Build;

namespace Pusteblume.Example
{
	public static partial class Scenes
	{
		public static void Register()
		{
			// Each builder is registered under the name scripts load it by, and Splash has to be
			// among them before Player.StartGame loads it.
			Host.RegisterScene("Splash", Splash);
			Host.RegisterScene("StoryUI", StoryUI);
			Host.RegisterScene("BlowballsCurtain", BlowballsCurtain);
			RegisterMenu();
			RegisterGame();
		}

		static void Splash()
		{
			GameObject root = Obj("Splash", null, typeof(Canvas));
			Image image = Image("SplashScreen", root);
			// The splash image starts with alpha 0, so it stays invisible until something fades it
			// in.
			image.color = new Color(1, 1, 1, 0);
			root.Add<SplashController>("SplashScreen", image, "minShowTime", 1f);
		}

		static void StoryUI()
		{
			GameObject root = Obj("StoryUI", null, typeof(Canvas));
			StoryUIController controller = root.AddComponent<StoryUIController>();
			GameObject buttons = UI("StoryButtons", root).Inactive();
			// The buttons call the controller's handlers directly, as onClick entries in a scene
			// file would.
			Button("Pause", buttons, controller.PausePressed);
			Button("Skip", buttons, controller.SkipPressed);
			GameObject panel = UI("PausePanel", root);
			Button("Resume", panel, controller.ResumePressed);
			Button("Home", panel, controller.HomePressed);
			// The controller's private fields are filled in after the objects exist, as a scene
			// file's references would be.
			Set(controller, "m_storyButtons", buttons);
			Set(controller, "m_pausePanel", panel);
		}

		static void BlowballsCurtain()
		{
			GameObject root = Obj("BlowballsCurtain");
			ParticleSystem particles = Obj("Blowballs", root).Add<ParticleSystem>();
			root.Add<BlowballCurtainController>("m_particleSystem", particles);
		}
	}
}
