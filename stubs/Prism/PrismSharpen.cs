// Stand-in for PRISM's sharpen effect (PrismSharpen; a post-processing plug-in not shipped here; global namespace,
// as SetEnviro calls it without a using): keeps the amount, draws nothing.
using UnityEngine;

public class PrismSharpen : MonoBehaviour
{
    public float sharpenAmount;

    public void SetSharpenAmount(float amount) => sharpenAmount = amount;
}
