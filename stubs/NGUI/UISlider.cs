// Stand-in for NGUI's UISlider: a progress bar the player could drag.
public class UISlider : UIProgressBar
{
}
