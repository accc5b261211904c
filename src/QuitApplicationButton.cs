/*
 * Logs a message, then asks the running player to quit.
 */
using UnityEngine;

public class QuitApplicationButton : MonoBehaviour
{
    public void QuitApplication()
    {
        Debug.Log("Application Quit");
        Application.Quit();
    }
}
