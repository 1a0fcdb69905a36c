public class PowerupTests {}
