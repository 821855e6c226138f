// The wall's health bar: a HappinessBar showing the wall's health.
public class WallBar : HappinessBar {
}
