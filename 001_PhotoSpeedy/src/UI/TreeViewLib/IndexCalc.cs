/*
 * Bisects toward a row index. Index starts at the target, the bounds are 0 and twice the target,
 * and each reported index narrows one bound.
 */
namespace PhotoSpeedy.UI.TreeViewLib {
  internal class IndexCalc {
    private readonly int targetIndex;
    private int lowerLimit;
    private int upperLimit;
    public IndexCalc(int targetIndex) {
      this.targetIndex = targetIndex;
      upperLimit = 2 * targetIndex;
      Index = targetIndex;
    }
    public int Index { get; private set; }
    /// <summary>
    /// With target 10, meeting 7 sets lower to 10 and Index to 15. Meeting 12 then sets upper to 15
    /// and Index to 12. An equal index changes nothing.
    /// </summary>
    public void IndexMet(int indexMet) {
      if (indexMet < targetIndex) {
        lowerLimit = System.Math.Max(lowerLimit, Index);
        IncreaseNextIndex();
      } else if (indexMet > targetIndex) {
        upperLimit = System.Math.Min(upperLimit, Index);
        DecreaseNextIndex();
      }
    }
    private void IncreaseNextIndex() {
      Index = (Index + upperLimit) / 2;
    }
    private void DecreaseNextIndex() {
      Index = (Index + lowerLimit) / 2;
    }

  }
}
