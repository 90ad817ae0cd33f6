public class BattleItemPartStage {
    public int stage;                       // part stage for upgrade
    public string description;              // description
    public PurchasingOptions purchasingOptions; // purchasing options: price, status etc.
}
