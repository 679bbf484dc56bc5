// The developer tools' scene, built in code as Unity's editor would lay it out: the question data
// the tools read, the thumbnail renderer, the copy-file writers and the screen grabbers.
using System.IO;
using UnityEngine;
using static Host.SceneKit;

namespace Host
{
    public class ToolsScene : SceneKit
    {
        public static ToolsScene Build()
        {
            ToolsScene s = new ToolsScene();
            // The tools' hard-coded Windows paths are plain file names in the working folder here, so
            // the question CSV they read is put there, and dataPath gets the folders they write into.
            string csv = File.ReadAllText(Path.Combine(Resources.Root, "CelebQuestionsV3.csv"));
            File.WriteAllText(@"C:\Users\devuser\Dropbox\CelebritySquares\Questions\CelebQuestionsV3.csv", csv);
            File.WriteAllText(@"C:\Users\DevUser\Dropbox\CelebritySquares\Questions\CelebQuestionsV3.csv", csv);
            Directory.CreateDirectory(Application.dataPath + "/CardTextures/Resources");
            Directory.CreateDirectory(Application.dataPath + "/cardtextures/resources/Single");

            GameObject root = Obj("ToolsScene", null, false);
            Camera cam = Add<Camera>(Obj("MainCamera", root.transform));
            Add<QuestionManager>(Obj("QuestionManager", root.transform));
            Add<RoundManager>(Obj("RoundManager", root.transform));
            // The game's managers that QuestionManager and RoundManager reach for: here so that no
            // bare ones are made, and disabled, since their Start sets up the game's screens.
            GameObject game = Obj("GameManagers", root.transform);
            Add<GameManager>(game).enabled = false;
            Add<ClueManager>(game).enabled = false;
            Add<EncodeManager>(Obj("EncodeManager", root.transform));

            // One frame per model over every question's first model, into the CardImages sheet.
            ProcessPalettes palettes = Add<ProcessPalettes>(Obj("ProcessPalettes", root.transform));
            palettes.ps = Particles("ThumbnailParticles", palettes.transform);
            palettes.psPalette = Particles("PaletteParticles", palettes.transform);
            palettes.doBigFile = true;
            palettes.singleOutput = false;
            Add<CopyFiles>(Obj("CopyFiles", root.transform));
            Add<SimpleScreenGrab>(Obj("SimpleScreenGrab", root.transform));

            ScreenGrabManager2 grab = Add<ScreenGrabManager2>(Obj("ScreenGrabManager2", root.transform));
            grab.viewCamera = cam;
            grab.character = Obj("Character", root.transform);
            ShareParts share = ShareScreen("Grab", grab.transform, cam, root.transform);
            grab.canvas = share.canvas;
            grab.guessyText = share.guessy;
            grab.titleText = share.title;
            grab.answerPatternText = share.pattern;
            grab.answerPanel = share.answer;
            grab.cluePanelList = share.panels;
            grab.clueCameraPosition = share.positions;
            root.SetActive(true);
            return s;
        }
    }
}
