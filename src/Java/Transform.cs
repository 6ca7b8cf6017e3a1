//　座標⽣成のためのアフィン変換ユーティリティです。
// アフィン変換では以下のように座標を変形します。V'=V*M
using UnityEngine;

namespace Java {
public class Transform
{
    /// <summary>
    /// Sixteen floats in row-major order, where entry row*4+col is read that way by multiply.
    /// </summary>
    private const int MATRIX_SIZE = 16;
    private float[] m_matrix;

//	新しく単位(恒等)変換のアフィン変換行列のインスタンスを⽣成します。
    public Transform()
    {
        m_matrix = new float[MATRIX_SIZE];
        // setIdentity writes into the existing array, so the array must be allocated first.
        setIdentity();
    }

    /**********************************************/
    public Transform( Transform transform )
    {
        set(transform);
    }

    /**********************************************/
//  現在のアフィン変換行列群を配列 matrix に出⼒します。 matrix は 16 以上の要素を持つ ⼀次元 float 配列としてください。
    public void get( float[] matrix )
    {
        // A too-short array is left untouched with no error, whereas set(float[]) would throw on
        // one.
        if(matrix.Length < MATRIX_SIZE) {
            return;
        }

        for(int i = 0;i < MATRIX_SIZE;i++) {
            matrix[i] = m_matrix[i];
        }
    }

    /**********************************************/
    public float get( int index )
    {
        // Indexes 0 to 15 as row*4+col; any other index throws IndexOutOfRangeException.
        return m_matrix[index];
    }

    /**********************************************/
    //       刀_11 刀_12 刀_13 刀_14
    //       刀_21 刀_22 刀_23 刀_24
    // 刀 =
    //       刀_31 刀_32 刀_33 刀_34
    //       刀_41 刀_42 刀_43 刀_44
    public void invert()
    {
        // Replaces the matrix with its inverse by the adjugate. Each entry first holds a 3x3
        // minor, stored transposed so that entry (i, j) holds the minor of element (j, i). The
        // sign and division step then finishes it.
        float a00, a01, a02, a03;
        float a10, a11, a12, a13;
        float a20, a21, a22, a23;
        float a30, a31, a32, a33;

        a00 = m_matrix[0];
        a01 = m_matrix[1];
        a02 = m_matrix[2];
        a03 = m_matrix[3];
        a10 = m_matrix[4];
        a11 = m_matrix[5];
        a12 = m_matrix[6];
        a13 = m_matrix[7];
        a20 = m_matrix[8];
        a21 = m_matrix[9];
        a22 = m_matrix[10];
        a23 = m_matrix[11];
        a30 = m_matrix[12];
        a31 = m_matrix[13];
        a32 = m_matrix[14];
        a33 = m_matrix[15];


    // 1行目
        m_matrix[0] = a11 * (a22 * a33 - a23 * a32) +
                       a12 * (a23 * a31 - a21 * a33) +
                       a13 * (a21 * a32 - a22 * a31);

        m_matrix[1] = a21 * (a32 * a03 - a33 * a02) +
                       a22 * (a33 * a01 - a31 * a03) +
                       a23 * (a31 * a02 - a32 * a01);

        m_matrix[2] = a31 * (a02 * a13 - a03 * a12) +
                       a32 * (a03 * a11 - a01 * a13) +
                       a33 * (a01 * a12 - a02 * a11);

        m_matrix[3] = a01 * (a12 * a23 - a13 * a22) +
                    a02 * (a13 * a21 - a11 * a23) +
                    a03 * (a11 * a22 - a12 * a21);

    // 2行目
        m_matrix[4] = a12 * (a23 * a30 - a20 * a33) +
                       a13 * (a20 * a32 - a22 * a30) +
                       a10 * (a22 * a33 - a23 * a32);

        m_matrix[5] = a22 * (a33 * a00 - a30 * a03) +
                       a23 * (a30 * a02 - a32 * a00) +
                       a20 * (a32 * a03 - a33 * a02);

        m_matrix[6] = a32 * (a03 * a10 - a00 * a13) +
                     a33 * (a00 * a12 - a02 * a10) +
                     a30 * (a02 * a13 - a03 * a12);

        m_matrix[7] = a02 * (a13 * a20 - a10 * a23) +
                     a03 * (a10 * a22 - a12 * a20) +
                     a00 * (a12 * a23 - a13 * a22);

    // 3行目
        m_matrix[8] = a13 * (a20 * a31 - a21 * a30) +
                       a10 * (a21 * a33 - a23 * a31) +
                       a11 * (a23 * a30 - a20 * a33);

        m_matrix[9] = a23 * (a30 * a01 - a31 * a00) +
                       a20 * (a31 * a03 - a33 * a01) +
                       a21 * (a33 * a00 - a30 * a03);

        m_matrix[10] = a33 * (a00 * a11 - a01 * a10) +
                      a30 * (a01 * a13 - a03 * a11) +
                      a31 * (a03 * a10 - a00 * a13);

        m_matrix[11] = a03 * (a10 * a21 - a11 * a20) +
                     a00 * (a11 * a23 - a13 * a21) +
                     a01 * (a13 * a20 - a10 * a23);

    // 4行目
        m_matrix[12] = a10 * (a21 * a32 - a22 * a31) +
                      a11 * (a22 * a30 - a20 * a32) +
                      a12 * (a20 * a31 - a21 * a30);

        m_matrix[13] = a20 * (a31 * a02 - a32 * a01) +
                      a21 * (a32 * a00 - a30 * a02) +
                      a22 * (a30 * a01 - a31 * a00);

        m_matrix[14] = a30 * (a01 * a12 - a02 * a11) +
                      a31 * (a02 * a10 - a00 * a12) +
                      a32 * (a00 * a11 - a01 * a10);

        // The minors are computed first; the checkerboard signs and the division by the
        // determinant are applied afterwards.
        m_matrix[15] = a00 * (a11 * a22 - a12 * a21) +
                      a01 * (a12 * a20 - a10 * a22) +
                      a02 * (a10 * a21 - a11 * a20);

        // The determinant is the expansion along the first row, a00 M00 - a01 M01 + a02 M02 - a03
        // M03, with the minors read from entries 0, 4, 8 and 12. A zero determinant fills the
        // matrix with infinities or NaN.
        float det = a00 * m_matrix[0] - a01 * m_matrix[4] + a02 * m_matrix[8] - a03 * m_matrix[12];
        for(int i = 0;i < MATRIX_SIZE;i++) {
            // The sign is + where row plus column is even. For diag(2, 2, 2, 1), the minors are 4,
            // 4, 4 and 8 on the diagonal and det is 8, so the result is diag(0.5, 0.5, 0.5, 1).
            m_matrix[i] = ((i / 4 + i % 4) % 2 == 0 ? m_matrix[i] : -m_matrix[i]) / det;
        }
    }

    /**********************************************/
// eye 視点（撮像装置） の位置指定
// look 注視点の座標を指定
// up は画像の上⽅向のベクトルを指定
    public void lookAt( Vector3D position, Vector3D look, Vector3D up )
    {
        // Overwrites all sixteen entries, so earlier contents are lost. Column 2 (entries 2, 6 and
        // 10) gets the unit vector from position to look. A look equal to position divides by
        // zero.
        Log.debug("lookAt.");
        float tx = look.x - position.x;
        float ty = look.y - position.y;
        float tz = look.z - position.z;
        float zlen = Mathf.Sqrt( tx * tx + ty * ty + tz * tz );
        m_matrix[2] = tx / zlen;
        m_matrix[6] = ty / zlen;
        m_matrix[10] = tz / zlen;

//        axisX = cross( up, _axisZ );
        tx = up.y * m_matrix[10] - up.z * m_matrix[6];
        // The x axis is cross(up, z), normalised into column 0. An up parallel to the view
        // direction gives zero length and NaN entries.
        ty = up.z * m_matrix[2] - up.x * m_matrix[10];
        tz = up.x * m_matrix[6] - up.y * m_matrix[2];

        float len = Mathf.Sqrt( tx * tx + ty * ty + tz * tz );

        m_matrix[0] = tx / len;
        m_matrix[4] = ty / len;
        m_matrix[8] = tz / len;

        // The y axis is cross(z, x) in column 1; it is already unit length because z and x are
        // unit and perpendicular.
        m_matrix[1] = m_matrix[6] * m_matrix[8] - m_matrix[10] * m_matrix[4];
        m_matrix[5] = m_matrix[10] * m_matrix[0] - m_matrix[2] * m_matrix[8];
        m_matrix[9] = m_matrix[2] * m_matrix[4] - m_matrix[6] * m_matrix[0];

        // The translation uses the position.
        m_matrix[12] = -( position.x * m_matrix[0] + position.y * m_matrix[4] + position.z * m_matrix[8] );
        // Row 4 holds minus the dot product of position with each axis. For example, position (0,
        // 0, 5) with z axis (0, 0, -1) gives entry 14 = 5.
        m_matrix[13] = -( position.x * m_matrix[1] + position.y * m_matrix[5] + position.z * m_matrix[9] );
        m_matrix[14] = -( position.x * m_matrix[2] + position.y * m_matrix[6] + position.z * m_matrix[10] );
        m_matrix[3] = m_matrix[7] = m_matrix[11] = 0f;
        m_matrix[15] = 1f;
    }

    /**********************************************/
//	同次座標 (x y z w) = (0 0 0 w) に対する演算をしなければいけません
    public void multiply( Transform transform )
    {
        // Computes this = this × transform in place, row by row. A row's four values are cached in
        // r0 to r3 first because its entries are overwritten while still needed; rows are
        // independent, so each is finished before the next.
        for(int i = 0;i < 4;i++) {
            float r0 = m_matrix[i*4];
            float r1 = m_matrix[i*4+1];
            float r2 = m_matrix[i*4+2];
            float r3 = m_matrix[i*4+3];
            m_matrix[i*4]  = r0 * transform.m_matrix[0] + r1 * transform.m_matrix[4] + r2 * transform.m_matrix[8] + r3 * transform.m_matrix[12];
            m_matrix[i*4+1] = r0 * transform.m_matrix[1] + r1 * transform.m_matrix[5] + r2 * transform.m_matrix[9] + r3 * transform.m_matrix[13];
            m_matrix[i*4+2] = r0 * transform.m_matrix[2] + r1 * transform.m_matrix[6] + r2 * transform.m_matrix[10] + r3 * transform.m_matrix[14];
            m_matrix[i*4+3] = r0 * transform.m_matrix[3] + r1 * transform.m_matrix[7] + r2 * transform.m_matrix[11] + r3 * transform.m_matrix[15];
        }
    }

    /**********************************************/
    public void rotate( float x, float y, float z, float angle )
    {
        // Only logs and leaves the matrix unchanged, as do the other rotate and rotateQuat
        // overloads.
        Log.incompletion("rotate.");
    }

    /**********************************************/
    public void rotate( Vector3D v, float angle )
    {
        Log.incompletion("rotate.");
    }

    /**********************************************/
//	クォータニオンで与えられる x,y,z,w についてのクォータニオン行列をアフィン変換行に追加する
    public void rotateQuat( float x, float y, float z, float w )
    {
        Log.incompletion("rotateQuat.");
    }

    /**********************************************/
    public void rotateQuat( Vector3D v, float w )
    {
        Log.incompletion("rotateQuat.");
    }

    /**********************************************/
    // 拡大/縮⼩を指定します。
    public void scale( float x, float y, float z )
    {
        // Post-multiplies by a diagonal matrix, which scales column 0 by x, column 1 by y and
        // column 2 by z; column 4 is kept.
        Transform a = new Transform();
        a.m_matrix[0] = x;
        a.m_matrix[5] = y;
        a.m_matrix[10] = z;
        multiply( a );
    }

    /**********************************************/
    public void scale( Vector3D v )
    {
        Transform a = new Transform();
        // Components are fixed point with 4096 as 1.0, so v.x = 8192 scales by 2.
        a.m_matrix[0] = v.x / 4096.0f;
        a.m_matrix[5] = v.y / 4096.0f;
        a.m_matrix[10] = v.z / 4096.0f;
        multiply( a );
    }

    /**********************************************/
//	現在のアフィン変換行列に配列 matrix の値を設定します。 matrix は 16 以上の要素を持つ ⼀次元 float 配列としてください。
    public void set( float[] matrix )
    {
        // Reads indices 0 to 15 without a length check, so a shorter array throws.
        for(int i = 0;i < MATRIX_SIZE;i++) {
            m_matrix[i] = matrix[i];
        }
    }

    /**********************************************/
//	現在のアフィン変換群行列に値を設定します。
    public void set( int index, float val )
    {
        // There is no range check, so an index outside 0 to 15 throws.
        m_matrix[index] = val;
    }

    /**********************************************/
 //	現在のアフィン変換行列の内容を他のアフィン変換行列 transform と同じにします。
    public void set( Transform transform )
    {
        // A fresh array is allocated, so the copy shares no storage with the source. The copy
        // constructor depends on this because its m_matrix is still null.
        m_matrix = new float[MATRIX_SIZE];
        for(int i = 0;i < MATRIX_SIZE;i++) {
            m_matrix[i] = transform.m_matrix[i];
        }
    }

    /**********************************************/
    public void setIdentity()
    {
        m_matrix[0] = 1;
        m_matrix[1] = 0;
        m_matrix[2] = 0;
        m_matrix[3] = 0;

        m_matrix[4] = 0;
        m_matrix[5] = 1;
        m_matrix[6] = 0;
        m_matrix[7] = 0;
  
        m_matrix[8] = 0;
        m_matrix[9] = 0;
        m_matrix[10] = 1;
        m_matrix[11] = 0;
  
        m_matrix[12] = 0;
        m_matrix[13] = 0;
        m_matrix[14] = 0;
        m_matrix[15] = 1;
    }

    /**********************************************/
    // 平⾏移動を指定します。
    public void translate( float x, float y, float z )
    {
        // Post-multiplying adds r0*x + r1*y + r2*z to the last entry of each row, so an identity
        // matrix ends with exactly x, y and z there.
        Transform a = new Transform();
        // The offsets go into column 4: entries 3, 7 and 11.
        a.m_matrix[3] = x;
        a.m_matrix[7] = y;
        a.m_matrix[11] = z;
        multiply( a );
    }

    /**********************************************/
    public void translate( Vector3D v )
    {
        Transform a = new Transform();
        // Uses the same 4096 fixed point as scale, so v.x = 2048 moves by 0.5.
        a.m_matrix[3]  = v.x / 4096.0f;
        a.m_matrix[7]  = v.y / 4096.0f;
        a.m_matrix[11] = v.z / 4096.0f;
        multiply( a );
    }

    /**********************************************/
    public void transpose()
    {
        // Only logs; the matrix stays as it was.
        Log.incompletion("transpose.");
    }

    /**********************************************/
    public void transVector( Vector3D v, Vector3D result )
    {
        // Only logs; result is not written, so it keeps its prior values.
        Log.incompletion("transVector.");
    }

}

}
