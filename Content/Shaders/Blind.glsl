// Blindness: the canvas is drawn only outside the circle that was drawn into the mask, so the
// dungeon stays visible around the player and dark everywhere else. The mask covers the same
// area as the canvas.
#ifdef GL_ES
precision mediump float;
precision mediump int;
#endif

uniform sampler2D ps_s0;
uniform sampler2D ps_s1;
varying vec4 vFrontColor;
varying vec4 vTexCoord0;

void main()
{
    vec4 canvas = texture2D(ps_s0, vTexCoord0.xy) * vFrontColor;
    float circle = texture2D(ps_s1, vTexCoord0.xy).a;
    gl_FragColor = canvas * (1.0 - circle);
}
