/*
 * Base for endings: startAnimation stores the controller and activates the ending object, and
 * setAvatar dresses a ball with the player's country and any decoration.
 */
using UnityEngine;

public class EndingBase : MonoBehaviour
{
    public string scriptKey;
    protected string[] script;
    protected GameOverController controller;

    public virtual void startAnimation(GameOverController controller)
    {
        this.controller = controller;
        gameObject.SetActive(true);
    }

    public void setAvatar(CountryBallBase ball)
    {
        ball.setCountry(MainData.avatarCountry);
        if (MainData.avatarDecoration) {
            ball.setObject(MainData.avatarDecoration);
        }
    }
}
