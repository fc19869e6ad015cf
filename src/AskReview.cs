/*
 * After a delay of show_time seconds, calls ToAskReview only outside chapter 1, when the saved
 * review flag is false and the chapter's flag is set.
 */
using UnityEngine;

public class AskReview : MonoBehaviour
{
    public float show_time = .8f;

    public AskReview()
    {
    }

    void Start()
    {
        // Invoke finds the method by its name string, so renaming InvokeStart needs this string
        // changed too.
        Invoke("InvokeStart", show_time);
    }

    private void InvokeStart()
    {
        try {
            // The chapter key is built from the number, e.g. chapter 3 checks "chapter_3".
            if (Game.getI.currentChapter != 1 && SavesManager.getI.getOkReview() == false && SavesManager.getI.getChapterReview("chapter_" + Game.getI.currentChapter)){
            ToAskReview ();
            }
        } catch {
            Debug.Log ("Errror AskReview");
        }
    }

    private void ToAskReview(){
	}
}
