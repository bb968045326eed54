public enum ParkDirection { Left, Right }
