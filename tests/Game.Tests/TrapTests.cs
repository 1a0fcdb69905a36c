public class TrapTests {}
