/*
 * A horizontal slider control that paints a title, the formatted value, a track with a filled
 * part, an optional default marker and a round thumb. Mouse presses, drags and Left/Right/Home/End
 * keys all funnel into SetValue, which snaps the value and raises Changed only when it actually
 * differs. Set is the configuring entry point, since it forces Max to be at least Min and Step to
 * be at least 1.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Folga {
internal sealed class Slider : Drawn {
 public int Min, Max = 100, Step = 1, KeyStep = 1, Value, Default;
 public bool NoDefault;
 public string Title = "";
 public Func<int,string> Format = v => v.ToString();
 public event Action Changed;
 bool dragging;
 public Slider() {
  Height=Theme.S(58);
  Cursor=Cursors.Hand;SetStyle(ControlStyles.Selectable,true);TabStop=true;
  AccessibleRole=AccessibleRole.Slider;
 }
 public override void Rescaled(float ratio){Height=Theme.S(58);}
 public void Set(int min,int max,int step,int value,int def) {
  Min=min;Max=Math.Max(min,max);Step=Math.Max(1,step);Default=def;
  Value=Snap(value);
  AccessibleName=Title;
  Invalidate();
 }
 /// <summary>
 /// Clamps to Min..Max, then rounds to the nearest Step counted from Min; with Min=0 and Step=5, 12
 /// gives 12/5=2.4, rounded to 2, so 10.
 /// </summary>
 int Snap(int v){ v=Math.Max(Min,Math.Min(Max,v)); return Min+(int)Math.Round((double)(v-Min)/Step)*Step; }
 float Track0 { get { return Theme.F(9); } }
 float TrackW { get { return Width-Theme.F(18); } }
 /// <summary>
 /// Maps a value linearly onto the track; when Max equals Min the thumb sits at the track's right
 /// end.
 /// </summary>
 float X(int v) { return Track0 + (Max>Min ? (float)(v-Min)/(Max-Min) : 1)*TrackW; }
 protected override void Draw(Graphics g) {
  var f=Theme.UI(13,false); var b=Theme.UI(15,true);
  Theme.Write(g,Title,f,Theme.Tertiary,0,Theme.F(16));
  // The default hint is dropped when the value equals Default or NoDefault is set.
  string val=Format(Value)+(Value==Default||NoDefault?"":"  ·  "+L.F("padrão {0}",Format(Default)));
  Theme.Write(g,val,b,Enabled?Theme.Ink:Theme.Quaternary,Width-Theme.Measure(val,b),Theme.F(18));
  float y=Theme.F(38);
  var trk=new RectangleF(Track0,y,TrackW,Theme.F(4));
  Theme.FillRound(g,Theme.Fill,trk,Theme.F(2));
  float x=X(Value);
  if(Max>Min) Theme.FillRound(g,Enabled?Theme.Brand:Theme.Hairline,new RectangleF(Track0,y,Math.Max(Theme.F(4),x-Track0),Theme.F(4)),Theme.F(2));
  if(!NoDefault&&Default>=Min&&Default<=Max) using(var m=new SolidBrush(Theme.Secondary)) g.FillRectangle(m,X(Default)-Theme.F(1),y-Theme.F(5),Theme.F(2),Theme.F(14));
  float d=Theme.F(18);
  var th=new RectangleF(x-d/2,y+Theme.F(2)-d/2,d,d);
  Theme.Shadow(g,th,d/2,2,40);
  using(var w=new SolidBrush(Color.White)) g.FillEllipse(w,th);
  using(var p=new Pen(Theme.Hairline)) g.DrawEllipse(p,th);
  if (FocusVisible) Theme.StrokeRound(g, Color.FromArgb(120, Theme.Ink), RectangleF.Inflate(th, Theme.F(3), Theme.F(3)), d, Theme.F(2));
 }
 void SetValue(int v) {
  v=Snap(v); if(v==Value) return;
  Value=v;Invalidate();if(Changed!=null)Changed();
 }
 void FromMouse(int x) {
  if(Max<=Min) return;
  // Inverts X before snapping; with Min=0 and Max=100, a click mid-track yields 50.
  SetValue(Min+(int)Math.Round((x-Track0)/TrackW*(Max-Min)));
 }
 protected override void OnMouseDown(MouseEventArgs e) {
  base.OnMouseDown(e);if(e.Button!=MouseButtons.Left||!Enabled)return;
  Focus();dragging=true;FromMouse(e.X);
 }
 protected override void OnMouseMove(MouseEventArgs e) { base.OnMouseMove(e);if(dragging)FromMouse(e.X); }
 protected override void OnMouseUp(MouseEventArgs e) { base.OnMouseUp(e);dragging=false; }
 /// <summary>
 /// Claiming these keys lets OnKeyDown receive them rather than focus navigation.
 /// </summary>
 protected override bool IsInputKey(Keys key) {
  switch (key) { case Keys.Left: case Keys.Right: case Keys.Home: case Keys.End: return true; }
  return base.IsInputKey(key);
 }
 protected override void OnKeyDown(KeyEventArgs e) {
  // Uses the larger of Step and KeyStep so a keypress moves at least one snap interval.
  base.OnKeyDown(e);int step=Math.Max(Step,KeyStep);
  if(e.KeyCode==Keys.Left) SetValue(Value-step);
  else if(e.KeyCode==Keys.Right) SetValue(Value+step);
  else if(e.KeyCode==Keys.Home) SetValue(Min);
  else if(e.KeyCode==Keys.End) SetValue(Max);
  else return;
  e.Handled=true;
 }
}
}
