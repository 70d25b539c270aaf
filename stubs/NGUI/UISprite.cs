// Stand-in for NGUI: UISprite, an atlas sprite widget (its tint only; nothing is drawn).
public class UISprite : UIWidget {
}
