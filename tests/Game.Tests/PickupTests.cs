public class PickupTests {}
