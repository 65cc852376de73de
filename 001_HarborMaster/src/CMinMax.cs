/// <summary>
/// Integer range kept in order: the constructor and the Min and Max setters swap the ends when min
/// exceeds max, while TraceMinMax widens the range to include a value.
/// </summary>
public class CMinMax{
  private int iMin = 0;
  private int iMax = 0;
  
  public CMinMax() {}
  
  public CMinMax(int _min, int _max){
    iMin = _min;
    iMax = _max;
    
    Normalize();
  }
  
  public CMinMax Clone(){
    return new CMinMax(iMin,iMax);
  }
  
  public void Normalize(){
    if(iMin > iMax){
      int temp = iMin;
      iMin = iMax;
      iMax = temp;
    }
  }

  public int Min{
    get { return iMin; }
    set { iMin = value; Normalize(); }
  }

  public int Max{
    get { return iMax; }
    set { iMax = value; Normalize(); }
  }
	
	public void TraceMinMax(int _iValue) {
		if(_iValue < iMin) {
			iMin = _iValue;
		}
		
		if(_iValue > iMax) {
			iMax = _iValue;
		}
	}
	
	/// <summary>
	/// Treats a bound of 0 as unset; for example, from 0..0, tracing 5 gives 5..5 instead of 0..5.
	/// </summary>
	public void TraceMinMaxGreaterNull(int _iValue) {
		if(_iValue < iMin || iMin == 0) {
			iMin = _iValue;
		}
		
		if(_iValue > iMax || iMax == 0) {
			iMax = _iValue;
		}
	}
}
