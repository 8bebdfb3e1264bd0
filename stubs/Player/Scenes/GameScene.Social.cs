// Player: the Game scene's social pop-ups: Facebook login prompt, contact us, the promo pop-ups (rate us, player satisfied, feedback) and the feedback banner.
using System.Collections.Generic;
using MazeGame.Managers;
using MazeGame.UI;
using MazeGame.Util.Extensions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using B = Player.Build;

namespace Player
{
    public static partial class GameScene
    {
        // The login prompt that the level-completed pop-up opens in beta builds.
        static GameObject FacebookPopUp(Transform c)
        {
            GameObject go = Off(Stretch("FacebookPopUp", c));
            MessagePopUp p = go.AddComponent<MessagePopUp>();
            GameObject panel = Rect("pnlFacebook", go.transform, 0, 0, 900, 700, typeof(Image));
            B.Set(p, "_titleText", Text("txtTitle", panel.transform, 0, 250, "Facebook"));
            B.Set(p, "_errorText", Text("txtMessage", panel.transform, 0, 100, "Log in to see your friends on the map."));
            Button("BtnLoginFacebook", panel.transform, 0, -100, () => Manager<FacebookManager>.Instance.BtnLoginFacebook(), "Log in");
            Button("BtnClose", panel.transform, 400, 300, p.BtnClosePopUp);
            Blanks(p);
            return go;
        }

        static GameObject ContactUs(Transform c)
        {
            GameObject go = Off(Stretch("ContactUsPopUp", c));
            PopContactUs p = go.AddComponent<PopContactUs>();
            GameObject panel = Rect("pnlContactUs", go.transform, 0, 0, 900, 700, typeof(Image));
            Text("txtTitle", panel.transform, 0, 250, "Contact us");
            Text("txtMessage", panel.transform, 0, 50, "feedback@studio.example");
            Button("BtnClose", panel.transform, 400, 300, p.BtnClosePopUp);
            return go;
        }

        // Hidden until MenuManager.ActivateFeedBackBanner shows it on a returning start.
        static GameObject FeedbackBanner(Transform c)
        {
            GameObject go = Off(Rect("FeedBackBanner", c, 0, -Screen.height / 2f + 250, Screen.width, 120, typeof(Image)));
            FeedBackBanner banner = go.AddComponent<FeedBackBanner>();
            Button("BtnOpenFeedbackForm", go.transform, 0, 0, banner.BtnOpenFeedbackForm, "Feedback");
            return go;
        }

        static List<MenuManager.PromoPopData> Promos(Transform c)
        {
            return new List<MenuManager.PromoPopData> { PromoFeedBack(c), PromoRateUs(c), PromoPlayerSatisfied(c) };
        }

        static T Promo<T>(string name, PromoPopupType type, Transform c, out GameObject panel) where T : PromoPopup
        {
            GameObject go = Off(Stretch(name, c));
            T promo = go.AddComponent<T>();
            B.Set(promo, "_promoType", type);
            panel = Rect("pnl" + name, go.transform, 0, 0, 900, 900, typeof(Image));
            Button("BtnClose", panel.transform, 400, 400, promo.BtnClosePopup);
            Button("BtnDontShowAgain", panel.transform, 0, -350, promo.BtnDontShowAgain, "Don't ask again");
            return promo;
        }

        static MenuManager.PromoPopData PromoRateUs(Transform c)
        {
            PromoPopup p = Promo<PromoPopup>("PromoRateUs", PromoPopupType.RateUs, c, out GameObject panel);
            Text("txtTitle", panel.transform, 0, 300, "Do you like the game? Rate us!");
            return new MenuManager.PromoPopData { PromoType = PromoPopupType.RateUs, PromoGameObject = p.gameObject };
        }

        // First asks whether the player likes the game, then offers the store rating.
        static MenuManager.PromoPopData PromoPlayerSatisfied(Transform c)
        {
            PromoPlayerSatisfied p = Promo<PromoPlayerSatisfied>("PromoPlayerSatisfied", PromoPopupType.PlayerSatisfied, c, out GameObject panel);
            GameObject like = Stretch("pnlLikeTheGame", panel.transform);
            Text("txtQuestion", like.transform, 0, 250, "Do you like the game?");
            Button("BtnLikeTheGame", like.transform, -200, 0, p.BtnLikeTheGame, "Yes");
            Button("BtnDislikeTheGame", like.transform, 200, 0, p.BtnDislikeTheGame, "No");
            GameObject rate = Off(Stretch("pnlGiveRating", panel.transform));
            Text("txtRate", rate.transform, 0, 250, "Please give us a rating!");
            Button("BtnGiveRating", rate.transform, 0, 0, p.BtnGiveRating, "Rate");
            B.Set(p, "_panelLikeTheGame", like);
            B.Set(p, "_panelGiveRating", rate);
            return new MenuManager.PromoPopData { PromoType = PromoPopupType.PlayerSatisfied, PromoGameObject = p.gameObject };
        }

        // The feedback form: the text typed in InputFeedback is sent to the studio's form (WWW).
        static MenuManager.PromoPopData PromoFeedBack(Transform c)
        {
            PromoAskFeedBack p = Promo<PromoAskFeedBack>("PromoFeedBack", PromoPopupType.FeedBack, c, out GameObject panel);
            Text("txtTitle", panel.transform, 0, 350, "Tell us what we can do better");
            GameObject input = Rect("InputFeedback", panel.transform, 0, 50, 800, 300, typeof(Image), typeof(TMP_InputField));
            TextMeshProUGUI text = B.Text("Text", B.Ui("TextArea", input.transform).transform);
            input.GetComponent<TMP_InputField>().textComponent = text;
            B.Set(p, "_contentText", text);
            B.Set(p, "_textWrong", Off(Text("txtWrong", panel.transform, 0, -150, "Please write a few words.").gameObject));
            B.Set(p, "_loadingObject", Off(Text("txtSending", panel.transform, 0, -150, "Sending...").gameObject));
            Button send = Button("BtnSendFeedback", panel.transform, 0, -250, p.BtnSendFeedback, "Send");
            B.Set(p, "_interactables", new[] { send, panel.transform.Find("BtnClose").GetComponent<Button>(), panel.transform.Find("BtnDontShowAgain").GetComponent<Button>() });
            return new MenuManager.PromoPopData { PromoType = PromoPopupType.FeedBack, PromoGameObject = p.gameObject };
        }
    }
}
